/*
 * Holds the display settings for a customer-support web view and converts them into a dictionary
 * or a JSON string. The constructor gives every setting a default value. Callers then change
 * individual values through the properties. ToJsonString calls ToDictionary, which adds one key
 * per setting and nests the controller bar's own dictionary under "controllerBarConfiguration".
 * The nested ControllerBarConfiguration holds five button flags and is shared by reference through
 * ControllerBarConfig, so changes made through that property reach the owning configuration.
 */
using System.Collections;
using System.Collections.Generic;

namespace DraveLio
{
    /// <summary>
    /// WebView의 기본적인 디자인 세팅을 위한 클래스
    /// </summary>
    public class CustomerSupportViewConfiguration
    {
        /// <summary>
        /// 이미지 전체 뷰의 전환 방식 사용 여부
        /// </summary>
        public enum ImmersiveMode
        {
            /// <summary>
            /// 설정 되지 않음
            /// </summary>
            None,
            /// <summary>
            /// 전환 방식 사용
            /// </summary>
            Use,
            /// <summary>
            /// 전환 방식 미사용
            /// </summary>
            NotUse,
        }

        /// <summary>
        /// WebView 하단에 보여지는 컨트롤러 바에 대한 세팅
        /// </summary>
        /// <param name="useBack">이전 페이지로 이동하는 버튼을 사용할지 여부</param>
        /// <param name="useForward">다음 페이지로 이동하는 버튼을 사용할지 여부</param>
        /// <param name="useRefresh">현재 페이지를 새로고침하는 버튼을 사용할지 여부</param>
        /// <param name="useBrowser">외부 브라우저로 여는 버튼을 사용할지 여부</param>
        /// <param name="useShare">공유하기 버튼을 사용할지 여부</param>
        public class ControllerBarConfiguration
        {
            /// <summary>
            /// These five flags are false until the constructor assigns them. After that, only the
            /// matching property setters change them.
            /// </summary>
            private bool useBack;
            private bool useForward;
            private bool useRefresh;
            private bool useBrowser;
            private bool useShare;

            /// <summary>
            /// 이전 페이지로 이동하는 버튼 제공 여부를 사용
            /// </summary>
            public bool UseBack
            {
                get { return this.useBack; }
                set { this.useBack = value; }
            }

            /// <summary>
            /// 다음 페이지로 이동하는 버튼 제공 여부를 사용
            /// </summary>
            public bool UseForward
            {
                get { return this.useForward; }
                set { this.useForward = value; }
            }

            /// <summary>
            /// 현재 페이지를 새로고침하는 버튼 제공 여부를 사용
            /// </summary>
            public bool UseRefresh
            {
                get { return this.useRefresh; }
                set { this.useRefresh = value; }
            }

            /// <summary>
            /// 외부 브라우저로 여는 버튼 제공 여부를 사용
            /// </summary>
            public bool UseBrowser
            {
                get { return this.useBrowser; }
                set { this.useBrowser = value; }
            }

            /// <summary>
            /// 공유하기 버튼 제공 여부를 사용
            /// </summary>
            public bool UseShare
            {
                get { return this.useShare; }
                set { this.useShare = value; }
            }

            /// <summary>
            /// All five parameters are bool and positional, so swapped arguments still compile and
            /// silently move flags to the wrong button. For example, (true, false, true, true,
            /// true) turns off only the forward button.
            /// </summary>
            public ControllerBarConfiguration(bool useBack, bool useForward, bool useRefresh, bool useBrowser, bool useShare)
            {
                this.useBack = useBack;
                this.useForward = useForward;
                this.useRefresh = useRefresh;
                this.useBrowser = useBrowser;
                this.useShare = useShare;
            }

            /// <summary>
            /// Builds a new dictionary on every call, with one camelCase key per flag named like
            /// its field. Changing the returned dictionary does not affect this object. The outer
            /// ToDictionary nests the result under "controllerBarConfiguration", so these key names
            /// are part of the serialized shape.
            /// </summary>
            public Dictionary<string, object> ToDictionary()
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("useBack", this.useBack);
                dictionary.Add("useForward", this.useForward);
                dictionary.Add("useRefresh", this.useRefresh);
                dictionary.Add("useBrowser", this.useBrowser);
                dictionary.Add("useShare", this.useShare);
                return dictionary;
            }

            /// <summary>
            /// Used for log output. Concatenating a bool uses Boolean.ToString, so values appear as
            /// "True" or "False". The first label reads the UseBack property and the rest read the
            /// fields, but they return the same values.
            /// </summary>
            public override string ToString()
            {
                return "[ControllerBarConfiguration]"
                    + " UseBack(" + this.UseBack + ")"
                    + ", useForward(" + this.useForward + ")"
                    + ", useRefresh(" + this.useRefresh + ")"
                    + ", useBrowser(" + this.useBrowser + ")"
                    + ", useShare(" + this.useShare + ")";
            }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        private bool useTitleBar;
        /// <summary>
        /// 타이틀바 보여짐 여부
        /// </summary>
        public bool UseTitleBar
        {
            get { return this.useTitleBar; }
            set { this.useTitleBar = value; }
        }

        /// <summary>
        /// The setting is still stored and still written under "useDetailTitleBar" by ToDictionary.
        /// The Obsolete attribute has no error flag, so using the property produces a compiler
        /// warning and not an error. The constructor sets it to true.
        /// </summary>
        private bool useDetailTitleBar;
        /// <summary>
        /// deprecated. 사용하지 않습니다.
        /// </summary>
        [System.Obsolete("this setting is obsolete and has no effect")]
        public bool UseDetailTitleBar
        {
            get { return this.useDetailTitleBar; }
            set { this.useDetailTitleBar = value; }
        }

        /// <summary>
        /// The setter stores any string unchanged, including null. The #RGB format named in the
        /// summary is not checked here. The constructor default is "#FFCC00".
        /// </summary>
        private string strokeColor;
        /// <summary>
        /// webview 색상 지정(#RGB(hex) 값만 가능)
        /// </summary>
        public string StrokeColor
        {
            get { return this.strokeColor; }
            set { this.strokeColor = value; }
        }

        /// <summary>
        /// The constructor sets this to false.
        /// </summary>
        private bool useDim;
        /// <summary>
        /// Dim 사용 여부
        /// </summary>
        public bool UseDim
        {
            get { return this.useDim; }
            set { this.useDim = value; }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        private bool useFloatingBackButton;
        /// <summary>
        /// 뒤로가기 Floating 버튼 표시 여부
        /// </summary>
        public bool UseFloatingBackButton
        {
            get { return this.useFloatingBackButton; }
            set { this.useFloatingBackButton = value; }
        }

        /// <summary>
        /// This flag is independent of ControllerBarConfig. The button configuration is kept and
        /// serialized even while this is false, which is its default.
        /// </summary>
        private bool useControllerBar;
        /// <summary>
        /// WebView 하단에 보여지는 컨트롤러 바 보여짐 여부
        /// </summary>
        public bool UseControllerBar
        {
            get { return this.useControllerBar; }
            set { this.useControllerBar = value; }
        }

        /// <summary>
        /// The constructor always creates an instance here. The setter accepts null, but ToString,
        /// ToDictionary and ToJsonString all dereference this field and then throw
        /// NullReferenceException.
        /// </summary>
        private ControllerBarConfiguration controllerBarConfiguration;
        /// <summary>
        /// WebView 하단에 보여지는 컨트롤러 바에 대한 세팅
        /// </summary>
        public ControllerBarConfiguration ControllerBarConfig
        {
            get { return this.controllerBarConfiguration; }
            set { this.controllerBarConfiguration = value; }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        private bool useRotation;
        /// <summary>
        /// 화면 회전 사용 여부
        /// </summary>
        public bool UseRotation
        {
            get { return this.useRotation; }
            set { this.useRotation = value; }
        }

        /// <summary>
        /// The constructor sets this to true.
        /// </summary>
        private bool useProgressBar;
        /// <summary>
        /// 프로그레스바 표시 여부
        /// </summary>
        public bool UseProgressBar
        {
            get { return this.useProgressBar; }
            set { this.useProgressBar = value; }
        }

        /// <summary>
        /// The constructor sets this to false.
        /// </summary>
        private bool useNotShowToday;
        /// <summary>
        /// 옵션 사용여부
        /// </summary>
        public bool UseNotShowToday
        {
            get { return this.useNotShowToday; }
            set { this.useNotShowToday = value; }
        }

        /// <summary>
        /// The constructor sets this to false.
        /// </summary>
        private bool useLocalData;
        /// <summary>
        /// 옵션 사용여부
        /// </summary>
        public bool UseLocalData
        {
            get { return this.useLocalData; }
            set { this.useLocalData = value; }
        }

        /// <summary>
        /// The default is None, which is 0. Use is 1 and NotUse is 2, because enum members number
        /// from 0 in declaration order.
        /// </summary>
        private ImmersiveMode useImmersiveSticky;
        /// <summary>
        /// 이미지 전체 뷰의 전환 방식 사용여부
        /// </summary>
        public ImmersiveMode UseImmersiveSticky
        {
            get { return this.useImmersiveSticky; }
            set { this.useImmersiveSticky = value; }
        }

        /// <summary>
        /// 기본 설정값으로 초기화
        /// </summary>
        /// <example>
        /// [CustomerSupportViewConfiguration.cs] config :
        /// {
        ///     "useTitleBar": true,
        ///     "useDetailTitleBar": true,
        ///     "strokeColor": "#FFCC00",
        ///     "useDim": false,
        ///     "useFloatingBackButton": true,
        ///     "useControllerBar": false,
        ///     "controllerBarConfiguration":
        ///     {
        ///         "useBack": true,
        ///         "useForward": true,
        ///         "useRefresh": true,
        ///         "useBrowser": true,
        ///         "useShare": true
        ///     },
        ///     "useRotation": true,
        ///     "useProgressBar": true,
        ///     "useNotShowToday": false,
        ///     "useLocalData": false,
        ///     "useImmersiveSticky": 0
        /// }
        /// </example>
        public CustomerSupportViewConfiguration()
        {
            // The string that decides between parsing and defaults starts as null and is set to
            // null again below before the check.
            string jsonStr = null;

            Log.Debug("[CustomerSupportViewConfiguration] GetDefaultValue");
            jsonStr = null;

            Log.Debug("[CustomerSupportViewConfiguration] DefaultValuie : " + jsonStr);

            // A non-empty string selects the parsing branch. A null or empty string selects the
            // fixed defaults in the else branch.
            if (!string.IsNullOrEmpty(jsonStr))
            {
                Internal.CallbackMessage resultMsg = new Internal.CallbackMessage(jsonStr);

                this.useTitleBar = resultMsg.GetBool("useTitleBar");
                this.useDetailTitleBar = resultMsg.GetBool("useDetailTitleBar");
                this.strokeColor = resultMsg.GetString("strokeColor");
                this.useDim = resultMsg.GetBool("useDim");
                this.useFloatingBackButton = resultMsg.GetBool("useFloatingBackButton");
                this.useControllerBar = resultMsg.GetBool("useControllerBar");

                // The controller bar settings arrive as a nested dictionary and not as flat keys,
                // matching the nesting that ToDictionary produces.
                IDictionary resultDictionary = resultMsg.GetDictionary("controllerBarConfiguration");
                // Each value is turned into a string and then passed to Convert.ToBoolean. That
                // call accepts "true" or "false" in any letter case, with surrounding whitespace
                // allowed, and throws FormatException for any other text.
                bool useBack = System.Convert.ToBoolean(resultDictionary["useBack"].ToString());
                bool useForward = System.Convert.ToBoolean(resultDictionary["useForward"].ToString());
                bool useRefresh = System.Convert.ToBoolean(resultDictionary["useRefresh"].ToString());
                bool useBrowser = System.Convert.ToBoolean(resultDictionary["useBrowser"].ToString());
                bool useShare = System.Convert.ToBoolean(resultDictionary["useShare"].ToString());
                this.controllerBarConfiguration = new ControllerBarConfiguration(useBack, useForward, useRefresh, useBrowser, useShare);

                this.useRotation = resultMsg.GetBool("useRotation");
                this.useProgressBar = resultMsg.GetBool("useProgressBar");
                this.useNotShowToday = resultMsg.GetBool("useNotShowToday");
                this.useLocalData = resultMsg.GetBool("useLocalData");
                // The integer is cast without a range check. C# allows values outside 0 to 2,
                // which then match no named ImmersiveMode member.
                this.useImmersiveSticky = (ImmersiveMode)resultMsg.GetInt("useImmersiveSticky");
            }
            else
            {
                // These values match the example in the constructor summary. Note that the
                // controller bar is hidden (useControllerBar false) while all five of its buttons
                // are enabled.
                this.useTitleBar = true;
                this.useDetailTitleBar = true;
                this.strokeColor = "#FFCC00";
                this.useDim = false;
                this.useFloatingBackButton = true;
                this.useControllerBar = false;
                bool useBack = true;
                bool useForward = true;
                bool useRefresh = true;
                bool useBrowser = true;
                bool useShare = true;
                this.controllerBarConfiguration = new ControllerBarConfiguration(useBack, useForward, useRefresh, useBrowser, useShare);
                this.useRotation = true;
                this.useProgressBar = true;
                this.useNotShowToday = false;
                this.useLocalData = false;
                this.useImmersiveSticky = ImmersiveMode.None;
            }
        }

        /// <summary>
        /// Nests the bar's own ToString inside parentheses. For example, the defaults produce "...,
        /// useControllerBar(False), ControllerBarConfiguration([ControllerBarConfiguration]
        /// UseBack(True), ...), useRotation(True), ...". ControllerBarConfig must be non-null.
        /// </summary>
        public override string ToString()
        {
            return "[CustomerSupportViewConfiguration]"
                + " useTitleBar(" + this.useTitleBar + ")"
                + ", useDetailTitleBar(" + this.useDetailTitleBar + ")"
                + ", strokeColor(" + this.strokeColor + ")"
                + ", useDim(" + this.useDim + ")"
                + ", useFloatingBackButton(" + this.useFloatingBackButton + ")"
                + ", useControllerBar(" + this.useControllerBar + ")"
                + ", ControllerBarConfiguration(" + this.controllerBarConfiguration.ToString() + ")"
                + ", useRotation(" + this.useRotation + ")"
                + ", useProgressBar(" + this.useProgressBar + ")"
                + ", useNotShowToday(" + this.useNotShowToday + ")"
                + ", useLocalData(" + this.useLocalData + ")";
        }

        /// <summary>
        /// Passes the result of ToDictionary to Utils.ToJson, so the JSON keys and nesting are
        /// exactly those built there.
        /// </summary>
        public string ToJsonString()
        {
            return DraveLio.Internal.Utils.ToJson(this.ToDictionary());
        }

        /// <summary>
        /// Adds twelve keys with camelCase names matching the fields, and builds a new dictionary
        /// on each call. The distinct keys keep Dictionary.Add from throwing on duplicates.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("useTitleBar", this.useTitleBar);
            dictionary.Add("useDetailTitleBar", this.useDetailTitleBar);
            dictionary.Add("strokeColor", this.strokeColor);
            dictionary.Add("useDim", this.useDim);
            dictionary.Add("useFloatingBackButton", this.useFloatingBackButton);
            dictionary.Add("useControllerBar", this.useControllerBar);
            // The nested entry is a separate dictionary built by the bar's own ToDictionary. It is
            // not the bar object itself.
            dictionary.Add("controllerBarConfiguration", this.controllerBarConfiguration.ToDictionary());
            dictionary.Add("useRotation", this.useRotation);
            dictionary.Add("useProgressBar", this.useProgressBar);
            dictionary.Add("useNotShowToday", this.useNotShowToday);
            dictionary.Add("useLocalData", this.useLocalData);
            // Stored as the ImmersiveMode value and not as an int. How it appears in JSON depends
            // on Utils.ToJson.
            dictionary.Add("useImmersiveSticky", this.useImmersiveSticky);

            return dictionary;
        }
    }
}
