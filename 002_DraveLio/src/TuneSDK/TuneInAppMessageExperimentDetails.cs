/*
 * Wraps in-app message experiment details built either from an AndroidJavaObject or from a
 * serializable iOS type, passing both to the shared base class. A separate type represents a
 * dictionary of iOS details as key and value arrays.
 */
using System;
using UnityEngine;

namespace TuneSDK
{
    public class TuneInAppMessageExperimentDetails : TuneExperimentDetails
    {
        public TuneInAppMessageExperimentDetails(AndroidJavaObject experimentDetails) : base(experimentDetails) { }

        public TuneInAppMessageExperimentDetails(TuneInAppMessageExperimentDetailsIos experimentDetails) : base(experimentDetails) { }

    }

    [Serializable]
    public class TuneInAppMessageExperimentDetailsIos : TuneExperimentDetailsIos
    {
        public TuneInAppMessageExperimentDetailsIos()
        {
        }


    }

    [Serializable]
    public class TuneSerializableInAppMessageDictionaryIos
    {
        public String[] keys;
        public TuneInAppMessageExperimentDetailsIos[] values;
    }
}
