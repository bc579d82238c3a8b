/*
 * Serializable iOS power hook experiment details add a running flag stored as a string; another
 * type holds such details as key and value arrays.
 */
using System;

namespace TuneSDK
{
    [Serializable]
    public class TunePowerHookExperimentDetailsIos : TuneExperimentDetailsIos
    {
        public string is_running;
    }


    [Serializable]
    public class TuneSerializablePowerHookDictionaryIos
    {
        public String[] keys;
        public TunePowerHookExperimentDetailsIos[] values;
    }
}
