/*
 * Holds the review view's display options as get/set properties, plus a nested
 * ControllerBarConfiguration for five toolbar buttons and an ImmersiveMode enum. The constructor
 * either parses a message string or, when that string is null or empty, fills in fixed defaults.
 * ToDictionary builds a nested dictionary with the same keys the constructor reads, and
 * ToJsonString passes it to Internal.Utils.ToJson, so serialized output has the shape the parsing
 * branch expects. ToString and ToDictionary both need a non-null controller bar.
 */
using System.Collections;
using System.Collections.Generic;

namespace DraveLio
{
    public class ReviewViewConfiguration
    {
        private bool useTitleBar;

        private bool useDetailTitleBar;

        /// <summary>
        /// Kept as text and passed through unchanged; nothing here checks its format.
        /// </summary>
        private string strokeColor;

        private bool useDim;

        private bool useControllerBar;

        /// <summary>Configuration of Controller Bar</summary>
        private ControllerBarConfiguration controllerBarConfiguration;
        
        private bool useRotation;

        /// <summary>Progress Bar show or not.</summary>
        private bool useProgressBar;

        /// <summary>View off button show or not.</summary>
        private bool useNotShowToday;

        private bool useLocalData;

        /// <summary>
        /// A three-state enum rather than a bool, so that None can mean "not set" alongside Use and
        /// NotUse.
        /// </summary>
        private ImmersiveMode useImmersiveSticky;

        public bool UseTitleBar
        {
            get { return useTitleBar; }
            set { useTitleBar = value; }
        }

        public bool UseDetailTitleBar
        {
            get { return useDetailTitleBar; }
            set { useDetailTitleBar = value; }
        }

        public string StrokeColor
        {
            get { return strokeColor; }
            set { strokeColor = value; }
        }

        public bool UseDim
        {
            get { return useDim; }
            set { useDim = value; }
        }

        public bool UseControllerBar
        {
            get { return useControllerBar; }
            set { useControllerBar = value; }
        }

        public bool UseRotation
        {
            get { return useRotation; }
            set { useRotation = value; }
        }

        public bool UseProgressBar
        {
            get { return useProgressBar; }
            set { useProgressBar = value; }
        }

        public bool UseNotShowToday
        {
            get { return useNotShowToday; }
            set { useNotShowToday = value; }
        }

        public bool UseLocalData
        {
            get { return useLocalData; }
            set { useLocalData = value; }
        }

        public ImmersiveMode UseImmersiveSticky
        {
            get { return useImmersiveSticky; }
            set { useImmersiveSticky = value; }
        }

        /// <summary>
        /// The setter accepts null, but ToString and ToDictionary then throw NullReferenceException
        /// when they call into it.
        /// </summary>
        public ControllerBarConfiguration ControllerBarConfig
        {
            get { return controllerBarConfiguration; }
            set { controllerBarConfiguration = value; }
        }

        public ReviewViewConfiguration()
        {
            string defaultValue = null;
            Log.Debug("[ReviewViewConfiguration] GetDefaultValue");
            // defaultValue is null at this point, so the check below takes the else branch and the
            // hard-coded defaults apply.
            defaultValue = null;
            Log.Debug("[ReviewViewConfiguration] DefaultValuie : " + defaultValue);

            if (!string.IsNullOrEmpty(defaultValue))
            {
                // Parse path: each option is looked up by the same key name that ToDictionary
                // writes.
                var cb = new Internal.CallbackMessage(defaultValue);

                this.useTitleBar = cb.GetBool("useTitleBar");
                this.useDetailTitleBar = cb.GetBool("useDetailTitleBar");
                this.strokeColor = cb.GetString("strokeColor");
                this.useDim = cb.GetBool("useDim");
                this.useControllerBar = cb.GetBool("useControllerBar");

                // The nested object must carry all five button keys read next, since each value is
                // dereferenced with ToString.
                IDictionary controllerBarConf = cb.GetDictionary("controllerBarConfiguration");

                // Each value is turned to text and then parsed. Convert.ToBoolean accepts only
                // "True" or "False" in any letter case, ignoring surrounding whitespace, and
                // throws FormatException for anything else, such as "1".
                bool useBack = System.Convert.ToBoolean(controllerBarConf["useBack"].ToString());
                bool useForward = System.Convert.ToBoolean(controllerBarConf["useForward"].ToString());
                bool useRefresh = System.Convert.ToBoolean(controllerBarConf["useRefresh"].ToString());
                bool useBrowser = System.Convert.ToBoolean(controllerBarConf["useBrowser"].ToString());
                bool useShare = System.Convert.ToBoolean(controllerBarConf["useShare"].ToString());

                this.controllerBarConfiguration =
                    new ReviewViewConfiguration.ControllerBarConfiguration(useBack, useForward, useRefresh, useBrowser, useShare);

                this.useRotation = cb.GetBool("useRotation");
                this.useProgressBar = cb.GetBool("useProgressBar");
                this.useNotShowToday = cb.GetBool("useNotShowToday");
                this.useLocalData = cb.GetBool("useLocalData");
                // The int-to-enum cast does no range check: 1 gives Use, but 5 becomes
                // (ImmersiveMode)5 without error.
                this.useImmersiveSticky = (ImmersiveMode)cb.GetInt("useImmersiveSticky");
            }
            else
            {
                // Defaults turn both title bars on and dim and the controller bar off. All five
                // bar buttons are still enabled, so switching UseControllerBar on later shows a
                // full bar.
                this.useTitleBar = true;
                this.useDetailTitleBar = true;
                this.strokeColor = "#FFCC00";
                this.useDim = false;
                this.useControllerBar = false;

                bool useBack = true;
                bool useForward = true;
                bool useRefresh = true;
                bool useBrowser = true;
                bool useShare = true;
                this.controllerBarConfiguration =
                    new ReviewViewConfiguration.ControllerBarConfiguration(useBack, useForward, useRefresh, useBrowser, useShare);

                this.useRotation = true;
                this.useProgressBar = true;
                this.useNotShowToday = false;
                this.useLocalData = false;
                // None is 0, the same value a parsed 0 would cast to.
                this.useImmersiveSticky = ImmersiveMode.None;
            }
        }

        /// <summary>
        /// A log-only summary. It calls controllerBarConfiguration.ToString, so it throws if that
        /// field was set to null.
        /// </summary>
        public override string ToString()
        {
            return "[ReviewViewConfiguration] useTitleBar(" + useTitleBar.ToString() + "), useDetailTitleBar(" + useDetailTitleBar.ToString() + "), " +
                   "strokeColor(" + strokeColor + "), useDim(" + useDim.ToString() + "), useControllerBar(" + useControllerBar.ToString() + "), " +
                   "ControllerBarConfiguration(" + controllerBarConfiguration.ToString() + "), useRotation(" + useRotation.ToString() + "), " +
                   "useProgressBar(" + useProgressBar.ToString() + "), useNotShowToday(" + useNotShowToday.ToString() + "), " +
                   "useLocalData(" + useLocalData.ToString() + ")";
        }

        public string ToJsonString()
        {
            // The JSON layout comes from ToDictionary; the configuration is nested as its own
            // dictionary, not a string.
            return Internal.Utils.ToJson(ToDictionary());
        }

        public Dictionary<string, object> ToDictionary()
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so each key appears
            // exactly once. The names must stay identical to those read in the constructor for a
            // round trip to work.
            Dictionary<string, object> dict = new Dictionary<string, object>();

            dict.Add("useTitleBar", useTitleBar);
            dict.Add("useDetailTitleBar", useDetailTitleBar);
            dict.Add("strokeColor", strokeColor);
            dict.Add("useDim", useDim);
            dict.Add("useControllerBar", useControllerBar);
            // Stored as a nested dictionary, matching the GetDictionary call that reads it back.
            dict.Add("controllerBarConfiguration", controllerBarConfiguration.ToDictionary());
            dict.Add("useRotation", useRotation);
            dict.Add("useProgressBar", useProgressBar);
            dict.Add("useNotShowToday", useNotShowToday);
            dict.Add("useLocalData", useLocalData);
            // Stored as the enum value itself; how it is written out is left to
            // Internal.Utils.ToJson.
            dict.Add("useImmersiveSticky", useImmersiveSticky);

            return dict;
        }

        /// <summary>
        /// Five independent button flags. The only constructor takes all five, so every instance
        /// sets each one explicitly.
        /// </summary>
        public class ControllerBarConfiguration
        {
            private bool useBack;
            private bool useForward;
            private bool useRefresh;
            private bool useBrowser;
            private bool useShare;

            public bool UseBack
            {
                get { return useBack; }
                set { useBack = value; }
            }

            public bool UseForward
            {
                get { return useForward; }
                set { useForward = value; }
            }

            public bool UseRefresh
            {
                get { return useRefresh; }
                set { useRefresh = value; }
            }

            public bool UseBrowser
            {
                get { return useBrowser; }
                set { useBrowser = value; }
            }

            public bool UseShare
            {
                get { return useShare; }
                set { useShare = value; }
            }

            public ControllerBarConfiguration(bool useBack, bool useForward, bool useRefresh, bool useBrowser, bool useShare)
            {
                this.useBack = useBack;
                this.useForward = useForward;
                this.useRefresh = useRefresh;
                this.useBrowser = useBrowser;
                this.useShare = useShare;
            }

            /// <summary>
            /// The keys mirror the five that the outer constructor reads with Convert.ToBoolean, so
            /// this output parses back into the same flags.
            /// </summary>
            public Dictionary<string, object> ToDictionary()
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();

                dict.Add("useBack", useBack);
                dict.Add("useForward", useForward);
                dict.Add("useRefresh", useRefresh);
                dict.Add("useBrowser", useBrowser);
                dict.Add("useShare", useShare);

                return dict;
            }

            public override string ToString()
            {
                // Uses the property for the first value and the fields for the rest; both give the
                // same value.
                return "[ControllerBarConfiguration] UseBack(" + UseBack.ToString() + "), useForward(" + useForward.ToString() + "), " +
                       "useRefresh(" + useRefresh.ToString() + "), useBrowser(" + useBrowser.ToString() + "), useShare(" + useShare.ToString() + ")";
            }
        }

        /// <summary>
        /// The Immersive Sticky Mode.
        /// </summary>
        public enum ImmersiveMode
        {
            // NOT SET, DEFAULT USE 
            None = 0,
            // USE IMMERSIVE STICKY MODE IN ANDROID
            Use = 1,
            // NOT USE IMMERSIVE STICKY MODE IN ANDROID
            NotUse = 2
        }
    }
}
