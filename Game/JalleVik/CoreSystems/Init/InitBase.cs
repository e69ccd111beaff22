using System;
using System.Collections.Generic;

namespace JalleVik.CoreSystems.Init
{
    /// <summary>
    /// One init step. The bootstrapper runs it once, after the steps it depends on; it counts as
    /// run once its OnInit returns, whether or not the override calls base.OnInit.
    /// </summary>
    public abstract class InitBase : IAsyncInit
    {
        private readonly List<Type> dependencies = new List<Type>();

        public IReadOnlyList<Type> Dependencies => this.dependencies;

        public EInitStatus Status { get; private set; }

        public float Progress => this.Status == EInitStatus.SUCCESSED ? 1f : 0f;

        /// <summary>
        /// Declares that step T runs before this one.
        /// </summary>
        protected void AddDependency<T>() where T : InitBase
        {
            if (!this.dependencies.Contains(typeof(T)))
            {
                this.dependencies.Add(typeof(T));
            }
        }

        /// <summary>
        /// Runs OnInit unless the step is running or has run; a step that throws is marked FAILED.
        /// </summary>
        public void Run()
        {
            if (this.Status == EInitStatus.INITING || this.Status == EInitStatus.SUCCESSED)
            {
                return;
            }

            this.Status = EInitStatus.INITING;
            try
            {
                this.OnInit();
                this.Status = EInitStatus.SUCCESSED;
            }
            catch (Exception exception)
            {
                this.Status = EInitStatus.FAILED;
                UnityEngine.Debug.LogException(exception);
            }
        }

        /// <summary>
        /// Marks the step as done.
        /// </summary>
        public virtual void OnInit()
        {
            this.Status = EInitStatus.SUCCESSED;
        }

        public virtual void OnRelease()
        {
            this.Status = EInitStatus.INVALID;
        }
    }
}
