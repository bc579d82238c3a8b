/*
 * Exposes the review location code from Locations; any view configuration passed in is ignored.
 */
namespace DraveLio
{
    public class ReviewManaged : IReview
    {
        public string VERSION { get { return "1.1.0.4002.6"; } }
        public int REVIEW { get { return Locations.Review; } }
        public void SetViewConfiguration(string configuration) { }
    }
}
