/*
 * Holds a shared instance per type, and an event hub that maps each event class to a chain of
 * handlers. AddListener and RemoveListener edit the chain for T, and TriggerEvent invokes the
 * chain stored for the event's exact runtime type. The event classes carry only their show flag or
 * a near flag.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One shared instance of T, made on first use.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new T();
            }
            return m_instance;
        }
    }
}

/// <summary>
/// Calls every handler listening for an event's type when it is triggered.
/// </summary>
public class EventManager
{
    private Dictionary<Type, Delegate> m_listeners = new Dictionary<Type, Delegate>();

    public void AddListener<T>(Action<T> handler)
    {
        Delegate d;
        m_listeners.TryGetValue(typeof(T), out d);
        // Delegate.Combine with a null first argument returns the handler alone, so the first
        // listener needs no special case.
        m_listeners[typeof(T)] = Delegate.Combine(d, handler);
    }

    public void RemoveListener<T>(Action<T> handler)
    {
        Delegate d;
        if (m_listeners.TryGetValue(typeof(T), out d))
        {
            // Removing the last handler leaves null under the key, which TriggerEvent checks
            // before invoking.
            m_listeners[typeof(T)] = Delegate.Remove(d, handler);
        }
    }

    public void TriggerEvent(object evt)
    {
        Delegate d;
        // The lookup uses the exact runtime type, so listeners for the base E_HideShowDlg do not
        // receive an E_HideShowDlg_Homebase.
        if (m_listeners.TryGetValue(evt.GetType(), out d) && d != null)
        {
            // DynamicInvoke wraps any exception a handler throws in a TargetInvocationException.
            d.DynamicInvoke(evt);
        }
    }
}

public class E_HideShowDlg
{
    public bool isshow;

    public E_HideShowDlg(bool show) { isshow = show; }
}

public class E_HideShowDlg_Homebase : E_HideShowDlg { public E_HideShowDlg_Homebase(bool show) : base(show) { } }
public class E_HideShowDlg_Beginwave : E_HideShowDlg { public E_HideShowDlg_Beginwave(bool show) : base(show) { } }
public class E_HideShowDlg_Endwave : E_HideShowDlg { public E_HideShowDlg_Endwave(bool show) : base(show) { } }
public class E_HideShowDlg_Endgame : E_HideShowDlg { public E_HideShowDlg_Endgame(bool show) : base(show) { } }
public class E_HideShowDlg_Gameover : E_HideShowDlg { public E_HideShowDlg_Gameover(bool show) : base(show) { } }

public class E_PlayerNearBase
{
    public bool near;

    public E_PlayerNearBase(bool near) { this.near = near; }
}

public class E_TrainingClose { }
public class E_FirstWaveStart { }
public class E_WaveStart { }
