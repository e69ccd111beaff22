using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JalleVik.CoreSystems.Init.InitBoostrapper
{
    /// <summary>
    /// Finds every InitBase step in the game's code and runs each once, one a frame, in dependency
    /// order (steps with no order between them go by full type name). OnLoadStart runs before the
    /// first step and DoAfterInitCompleted once after the last; OnDestroy releases the steps in
    /// reverse order.
    /// </summary>
    public class InitBoostrapper : MonoBehaviour
    {
        private static readonly List<InitBase> initSteps = new List<InitBase>();

        public static bool IsInitCompleted { get; private set; }

        protected virtual void Start()
        {
            this.OnLoadStart();
            this.StartCoroutine(this.RunInitSteps());
        }

        /// <summary>
        /// Creates the steps; a subclass shows its loading view here before calling the base.
        /// </summary>
        protected virtual void OnLoadStart()
        {
            IsInitCompleted = false;
            initSteps.Clear();
            initSteps.AddRange(CreateStepsInOrder());
        }

        private IEnumerator RunInitSteps()
        {
            foreach (var step in initSteps)
            {
                step.Run();
                yield return null;
            }

            IsInitCompleted = true;
            this.DoAfterInitCompleted();
        }

        /// <summary>
        /// The share of steps of the running bootstrapper that have run, from 0 to 1.
        /// </summary>
        public static float GetInitProgress()
        {
            if (initSteps.Count == 0)
            {
                return IsInitCompleted ? 1f : 0f;
            }

            return initSteps.Sum(step => step.Progress) / initSteps.Count;
        }

        protected virtual void DoAfterInitCompleted()
        {
        }

        protected virtual void OnDestroy()
        {
            for (var i = initSteps.Count - 1; i >= 0; i--)
            {
                initSteps[i].OnRelease();
            }

            initSteps.Clear();
            IsInitCompleted = false;
        }

        private static List<InitBase> CreateStepsInOrder()
        {
            var stepTypes = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(type => typeof(InitBase).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(type => type.FullName, StringComparer.Ordinal)
                .ToList();
            var steps = stepTypes.ToDictionary(type => type, type => (InitBase)Activator.CreateInstance(type));

            var ordered = new List<InitBase>();
            var visited = new HashSet<Type>();
            void Visit(Type type)
            {
                if (!steps.ContainsKey(type) || !visited.Add(type))
                {
                    return;
                }

                foreach (var dependency in steps[type].Dependencies)
                {
                    Visit(dependency);
                }

                ordered.Add(steps[type]);
            }

            foreach (var type in stepTypes)
            {
                Visit(type);
            }

            return ordered;
        }
    }
}
