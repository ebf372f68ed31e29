/*
 * Base class that adds a version, a deletion flag and a UTC update time.
 */
using System;

namespace Pos.Domain.Entities;

public abstract class SyncEntity
{
    public long Version { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
