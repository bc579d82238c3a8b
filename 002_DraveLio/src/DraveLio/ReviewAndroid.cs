/*
 * Wraps a static Java class through Unity's Android bridge. The constructor opens the class once
 * and caches its VERSION string and location integer, which the getters return;
 * SetViewConfiguration forwards a string to that class.
 */
namespace DraveLio
{
	public class ReviewAndroid : IReview
    {
		private UnityEngine.AndroidJavaClass reviewClass = null;
		private string version = null;
		private int review = 0;

		public string VERSION
        {
			get { return version; }
		}

		public int REVIEW
        {
			get { return review; }
		}

		/// <summary>Constructor of ReviewAndroid class</summary>
		public ReviewAndroid()
        {
            reviewClass = new UnityEngine.AndroidJavaClass("com.fenreto.unity.LORBEVEXReviewUnity");
			version = reviewClass.GetStatic<string>("VERSION");
			// Read only once, here, so REVIEW does not reflect later changes on the Java side.
			review = reviewClass.CallStatic<int>("lorbevex_review_getLocation");
		}

		/// <summary>
		/// Sets the view configuration of Review
		/// </summary>
		/// <param name="configuration">View configuration of Review</param>
		public void SetViewConfiguration(string configuration)
        {
            reviewClass.CallStatic("lorbevex_review_setViewConfiguration", configuration);
		}
	}
}
