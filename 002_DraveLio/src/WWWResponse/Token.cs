/*
 * Response whose only field is a token string.
 */
namespace WWWResponse
{
    public class Token : Empty
    {
        public string token;
    }
}
