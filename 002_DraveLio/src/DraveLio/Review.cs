using DraveLio.Internal;


namespace DraveLio
{
    /// <summary>
    /// A static class performs a DraveLio SDK operation related to Review.
    /// </summary>
    public class Review
    {
        private static readonly string VERSION = "1.1.0.4000.1";
        private static IReview review;
        private static IReview reviewImpl
        {
            get
            {
                // The platform implementation is loaded on first access and reused by every later
                // call.
                if (review == null)
                {
                    review = ClassLoader.GetTargetClass("Review") as IReview;
                    // Logs this wrapper's version followed by the loaded implementation's version
                    // in parentheses.
                    Log.Debug("[Review] LORBEVEXUnity Version : " + VERSION + "(" + review.VERSION + ")");
                }
                return review;
            }
        }

        /// <summary>
        /// Rebuild the view layout with the changed setting value.
        /// </summary>
        /// <param name="configuration">new condifuration value of view layout</param>
        public static void SetViewConfiguration(ReviewViewConfiguration configuration)
        {
            Log.Debug("[Review] SetViewConfiguration");
            // The implementation takes the layout settings as a JSON string.
            reviewImpl.SetViewConfiguration(configuration.ToJsonString());
        }

        public static int REVIEW
        {
            get
            {
                // The value comes from the platform implementation, so a first read triggers
                // loading.
                return reviewImpl.REVIEW;
            }
        }
    }
}
