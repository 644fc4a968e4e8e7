/*
 * Immutable event record that carries a numeric ID, a name, an untyped payload and the IDispatcher
 * that sent it. All four are set in the constructor and exposed only through read-only properties.
 */
using UnityEngine;

public class FFEvent  {

    private int m_nID;
    private string m_sName;
    private object m_data;
    private IDispatcher m_dispatcher;

    public FFEvent(int nID, string sName, object data, IDispatcher Dispatcher)
    {
        this.m_nID          = nID;
        this.m_sName        = sName;
        this.m_data         = data;
        this.m_dispatcher   = Dispatcher;
    }

    public int ID
    {
        get
        {
            return this.m_nID;
        }
    }

    public string Name
    {
        get
        {
            return this.m_sName;
        }
    }

    /// <summary>
    /// Data is typed as object, so listeners must cast it to whatever type the sender passed.
    /// </summary>
    public object Data
    {
        get
        {
            return this.m_data;
        }
    }
    
    public IDispatcher Dispatcher
    {
        get
        {
            return this.m_dispatcher;
        }
    }
}
