/*
 * Holds a URL plus optional form or raw post data.
 */
using UnityEngine;

namespace IntegrationData.HttpUtils
{
    public class HttpRequest 
    {
        public string Url;
        public WWWForm Form;
        public byte[] PostData;
    }
}
