/*
 * Pairs a WWW object with a response type tag.
 */
using UnityEngine;

namespace IntegrationData.HttpUtils
{
    public class HttpResponse
    {
        public WWW www;
        public HttpResponseType Type;
    }
}
