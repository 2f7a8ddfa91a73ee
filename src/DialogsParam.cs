/*
 * Keyed parameter bag passed to a dialog before it is shown. addParam throws on a duplicate key.
 * getParam casts the found value to string and yields null and false when the key is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogsParam 
{
    private Dictionary<string, object> m_params = new Dictionary<string, object>();

    public void addParam(string key, object value)
    {
        m_params.Add(key, value);
    }

    public Dictionary<string, object> getParams()
    {
        return m_params;
    }

    public bool getParam(string key, out string val)
    {        
        val = null;
        object obj;
        bool res = m_params.TryGetValue(key, out obj);
        val = (string)obj;
        return res;
    }
}
