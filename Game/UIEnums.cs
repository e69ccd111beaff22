/*
 * Serializable UI enums: how hidden UI is removed, its layer, how it is loaded, and its display
 * status.
 */
using System;

[Serializable]
public enum UIHideAction
{
    DISABLE,
    DESTROY,
}

[Serializable]
public enum UILayer
{
    MAIN,
    POPUP,
    NOTIFICATION,
    SYSTEM,
}

[Serializable]
public enum UILoadMethod
{
    ADDRESSABLE,
    RESOURCES,
    REFERENCE
}

[Serializable]
public enum UIStatus
{
    INVALID,
    READY,
    SHOWING,
    SHOWED,
    HIDING,
    HIDDEN
}
