/*
 * Lightweight reference to one effect spawned by VFXManager. It carries only the manager and the
 * numeric id, and forwards status queries and stop requests to the manager, which resolves the id
 * against its active table.
 */
namespace JalleVik.ValviVik.VFXSystem
{
    public readonly struct VFXHandle
    {
        private readonly VFXManager owner;
        private readonly int id;

        public int Id => id;
        /// <summary>
        /// The manager hands out ids from 1 upward, so Invalid and default(VFXHandle), both with id
        /// 0, fail this check.
        /// </summary>
        public bool IsValid => owner != null && id > 0;
        /// <summary>
        /// This goes false once the manager has returned the instance and dropped the id. Ids are
        /// not handed out again by the counter, so an old handle does not see a newer effect.
        /// </summary>
        public bool IsPlaying => IsValid && owner.IsPlaying(this);

        public VFXHandle(VFXManager owner, int id)
        {
            this.owner = owner;
            this.id = id;
        }

        public void Stop(bool immediate = false)
        {
            if (IsValid)
                owner.Stop(this, immediate);
        }

        public static VFXHandle Invalid => new VFXHandle(null, 0);
    }
}
