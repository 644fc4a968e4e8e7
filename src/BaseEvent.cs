/*
 * Holds the string event-type constants. Each value is a lowercase token, and some differ from
 * their constant name (CLOSED is "close"), so code that compares events should use the constants
 * rather than the names.
 */
using UnityEngine;

public class BaseEvent  {
    
    // event type
    public const string READY = "ready";
    public const string LOADED = "loaded";
    public const string FAILED = "failed";
    public const string CHANGED = "changed";
    public const string COMPLETE = "complete";
    public const string INITIALIZED = "initialized";
    public const string NO = "no";
    public const string YES = "yes";
    public const string OPEN = "open";
    public const string CLOSED = "close";
    public const string CLICK = "click";
    public const string DOUBLE_CLICK = "double_click";
    public const string ANIMATION_STARTED = "animation_started";
    public const string ANIMATION_COMPLETE = "animation_complete";

}
