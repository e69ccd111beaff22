using System;
using System.IO;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test class: a fresh data folder for PlayerPrefs and persistentDataPath, and
    /// the player loop installed on the test's thread.
    /// </summary>
    public abstract class TestWorld : IDisposable
    {
        protected readonly string DataDir;

        protected TestWorld()
        {
            this.DataDir = Path.Combine(Path.GetTempPath(), "farmdesk-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.DataDir);
            Environment.SetEnvironmentVariable(UnityEngine.Application.DataDirVariable, this.DataDir);
            UnityEngine.Debug.Echo = false;
            EngineLoop.Install();
        }

        /// <summary>Ticks the loop until the condition holds; fails the test after 30 s of game time.</summary>
        protected static void RunUntil(Func<bool> done, float maxSeconds = 30f)
        {
            Assert.True(EngineLoop.RunUntil(done, maxSeconds), "timed out");
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable(UnityEngine.Application.DataDirVariable, null);
            try
            {
                Directory.Delete(this.DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
