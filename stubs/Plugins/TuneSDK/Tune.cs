// Stand-in for the TUNE advertising SDK (TuneSDK): the calls the game makes and the event it builds. This stand-in
// measures nothing and sends nothing. The SDK's other files (TuneItem, the experiment details) are in the game's source.
using System;
using UnityEngine;

namespace TuneSDK
{
    public static class Tune
    {
        public static void Init(string advertiserId, string conversionKey) { }
        public static void SetFacebookEventLogging(bool enable, bool limitUsage) { }
        public static void MeasureSession() { }
        public static void MeasureEvent(TuneEvent tuneEvent) { }
    }

    public class TuneEvent
    {
        public string name;
        /// <summary>The game's TuneItem objects (that type lives in the game's assembly).</summary>
        public object[] eventItems;
        public double? revenue;
        public string currencyCode;
        public string advertiserRefId;

        public TuneEvent(string name) => this.name = name;
    }

    public class TuneExperimentDetails
    {
        public TuneExperimentDetails(AndroidJavaObject experimentDetails) { }
        public TuneExperimentDetails(TuneExperimentDetailsIos experimentDetails) { }
    }

    [Serializable]
    public class TuneExperimentDetailsIos { }
}
