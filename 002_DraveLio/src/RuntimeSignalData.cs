/*
 * Serializable signal record holding a signal type, a string parameter and a forced flag. The time
 * property is a C# property, so Unity does not serialize it. The parameterless constructor
 * defaults to a Skill signal with an empty param, while the other constructor leaves param null
 * unless one is given.
 */
using System.Collections.Generic;

[System.Serializable]
public class RuntimeSignalData
{
    public eSignalType type;
    public string param;
    public bool forced;
    public float time { get; set; }

    public RuntimeSignalData()
    {
        type = eSignalType.Skill;
        param = string.Empty;
        forced = false;
    }

    public RuntimeSignalData(eSignalType type, string param = null, bool forced = false)
    {
        this.type = type;
        this.param = param;
        this.forced = forced;
    }

    public void Init(List<IEventData> list)
    {
        if (list == null)
        {
            return;
        }
    }
}
