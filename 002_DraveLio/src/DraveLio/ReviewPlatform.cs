/*
 * Non-Android IReview with a fixed version, a zero REVIEW and a no-op setter.
 */
namespace DraveLio
{
	public class ReviewPlatform : IReview
    {
		public string VERSION
		{ get { return "0.0.0.0000"; } }

		public int REVIEW
        {
			get { return 0; }
		}

        public void SetViewConfiguration(string configuration)
        {

        }
    }
}
