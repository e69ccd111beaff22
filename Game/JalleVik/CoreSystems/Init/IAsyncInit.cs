/*
 * Contract exposing a float Progress value for an asynchronous initialization.
 */
using System;

namespace JalleVik.CoreSystems.Init
{
    public interface IAsyncInit
    {
        float Progress { get; }
    }
}
