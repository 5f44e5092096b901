using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace POSPrintingQueue.Communication
{
    /// <summary>
    /// Wraps one RestClient and one reusable RestRequest, so each instance sends one request at a
    /// time and every call changes the shared request state.
    /// </summary>
    public class CommunicationWrapper
    {
        RestClient _client;
        RestRequest _request;
        /// <summary>
        /// Used as the error message when no HTTP status came back and RestSharp gave no error text
        /// of its own.
        /// </summary>
        string _UndefinedErrorText = "Unable to connect to Lordalia server";

        public CommunicationWrapper(string pURL)
        {
            // The base URL is fixed for the life of this instance; each call sets only the
            // resource path.
            _client = new RestClient(pURL);
            setClientTimeout(_client);
            _request = new RestRequest();
            _request.AddHeader("Content-Type", "application/json; charset=utf-8");
            _request.RequestFormat = DataFormat.Json;
        }

        /// <summary>
        /// Every pair in pCommonHeaders is added to the shared request, so it is sent with every
        /// call made through this instance.
        /// </summary>
        public CommunicationWrapper(string pURL, Dictionary<string, string> pCommonHeaders = null)
        {
            _client = new RestClient(pURL);
            setClientTimeout(_client);
            _request = new RestRequest();
            if (pCommonHeaders != null)
            {
                foreach (var key in pCommonHeaders.Keys)
                {
                    var val = string.Empty;
                    if(pCommonHeaders.TryGetValue(key,out val))
                    {
                        _request.AddHeader(key, val);
                    }
                }
            }

            // Content-Type is added after the custom headers, so it is set on every request even
            // when pCommonHeaders is null.
            _request.AddHeader("Content-Type", "application/json; charset=utf-8");
            _request.RequestFormat = DataFormat.Json;
        }

        private void setClientTimeout(RestClient pClient)
        {
            // 1,200,000 ms is 20 minutes; this is the client-wide limit, and per-request timeouts
            // can be shorter.
            pClient.Timeout = 1200000;
        }

        public T Get<T>(string endpoint)
        {
            _request.Resource = endpoint;
            // 100,000 ms is 100 seconds, and it stays on the shared request for later calls that
            // do not set their own timeout.
            _request.Timeout = 100000;
            return Get<T>();
        }

        public T Get<T>(string endpoint,int timeout)
        {
            _request.Resource = endpoint;
            _request.Timeout = timeout;
            return Get<T>();
        }

        public T Post<T>(string pEndpoint, object pData)
        {
            // No timeout is set here, so the request keeps whatever timeout an earlier call left
            // on it.
            _request.Resource = pEndpoint;
            return Post<T>(pData);
        }

        public T Post<T>(string pEndpoint, object pData,int timeout)
        {
            _request.Resource = pEndpoint;
            _request.Timeout = timeout;
            return Post<T>(pData);
        }

        /// <summary>
        /// This overload takes a List, so it goes to the list-body Post and the whole list is sent
        /// as one JSON array.
        /// </summary>
        public T Post<T>(string pEndpoint, List<object> pData)
        {
            _request.Resource = pEndpoint;
            return Post<T>(pData);
        }


        /// <summary>
        /// Fire-and-forget: the response is dropped, and failures are never seen or raised.
        /// </summary>
        public void GetAsync(string pEndpoint)
        {
            _request.Resource = pEndpoint;
            GetAsync();
        }

        public void PostAsync(string pEndpoint, object pData)
        {
            _request.Resource = pEndpoint;
            PostAsync(pData);
        }

        public void PostAsync(string pEndpoint, List<object> pData)
        {
            _request.Resource = pEndpoint;
            PostAsync(pData);
        }

        /// <summary>
        /// Only a status of 0 (no response) is treated as an error here; HTTP error codes pass
        /// silently.
        /// </summary>
        private void Delete<T>(object toDelete)
        {
            _request.Method = Method.DELETE;
            var param = CreateParameter(toDelete);
            // AddParameter adds to the shared request each time, so body parameters from earlier
            // calls stay on it.
            _request.AddParameter(param);
            var response = _client.Execute(_request);
            if (Convert.ToInt32(response.StatusCode) == 0)
            {
                throw new EntryPointNotFoundException(_UndefinedErrorText);
            }
        }

        private T Get<T>()
        {
            _request.Method = Method.GET;
            var response = _client.Execute(_request);
            ValidateResponseStatus(response);
            // Runs only after ValidateResponseStatus has passed, so Content is the body of a 2xx
            // OK response.
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        private T Post<T>(object toPost)
        {
            _request.Method = Method.POST;
            var param = CreateParameter(toPost);
            _request.AddParameter(param);
            var response = _client.Execute(_request);
            ValidateResponseStatus(response);
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        private T Post<T>(List<object> toPost)
        {
            _request.Method = Method.POST;
            var param = CreateParameter(toPost);
            _request.AddParameter(param);
            var response = _client.Execute(_request);
            ValidateResponseStatus(response);
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        private void Put<T>(object toPut)
        {
            _request.Method = Method.PUT;
            var param = CreateParameter(toPut);
            _request.AddParameter(param);
            var response = _client.Execute(_request);
            ValidateResponseStatus(response);
        }

        /// <summary>
        /// The body is pre-serialised with Json.NET, and Name carries the content type for a
        /// RequestBody parameter, so RestSharp's own serializer is never used.
        /// </summary>
        private Parameter CreateParameter<T>(T paramObject)
        {
            Parameter param = new Parameter("application/json", JsonConvert.SerializeObject(paramObject), ParameterType.RequestBody);
            return param;
        }

        private void GetAsync()
        {
            _request.Method = Method.GET;
            // The asynchronous GET always uses 100 seconds, replacing any timeout an earlier call
            // set.
            _request.Timeout = 100000;
            _client.ExecuteAsync(_request, response => {});
        }

        private void PostAsync(object toPost)
        {
            _request.Method = Method.POST;
            var param = CreateParameter(toPost);
            _request.AddParameter(param);
            _client.ExecuteAsync(_request, response => {});
        }

        private void PostAsync(List<object> toPost)
        {
            _request.Method = Method.POST;
            _request.Timeout = 100000;
            var param = CreateParameter(toPost);
            _request.AddParameter(param);
            _client.ExecuteAsync(_request, response => { });
        }

        /// <summary>
        /// Returns only for 200 OK that also completed. Every other response raises a plain
        /// Exception whose message is the JSON of LordaliaExceptionDetails, so callers have to
        /// parse that message.
        /// </summary>
        private void ValidateResponseStatus(IRestResponse pResponse)
        {
            if (pResponse.StatusCode == HttpStatusCode.OK && pResponse.IsSuccessful())
            {
                return;
            }
            var details = new LordaliaExceptionDetails();
            // A status of 0 means RestSharp got no HTTP response, and it is reported as code 400
            // BadRequest.
            if ((int)pResponse.StatusCode == 0)
            {
                //we didnt reach server at all or there was a timeout
                var exception = new LordaliaException();
                exception.Message = string.IsNullOrEmpty(pResponse.ErrorMessage) ? _UndefinedErrorText: pResponse.ErrorMessage;
                details = new LordaliaExceptionDetails()
                {
                    Exception = exception,
                    Type = HttpStatusCode.BadRequest.ToString(),
                    Code = 400
                };
            }
            else if(!pResponse.IsSuccessful() || pResponse.StatusCode != HttpStatusCode.OK)
            {
                //The server may return a custom error page
                //So we have to catch it and read from content
                var exception = new LordaliaException();
                try
                {
                    // The body is parsed only when it contains "Message", so a plain error page
                    // leaves an empty LordaliaException.
                    if (pResponse.Content.Contains("Message"))
                    {
                        exception = JsonConvert.DeserializeObject<LordaliaException>(pResponse.Content);
                    }
                }
                catch
                {
                    // If the body has "Message" but is not valid JSON, the raw content is raised
                    // as the message, not the details JSON.
                    throw new Exception(pResponse.Content);
                }

                details = new LordaliaExceptionDetails()
                {
                    Exception = exception,
                    Type = pResponse.StatusCode.ToString(),
                    Code = (int)pResponse.StatusCode
                };
            }

            // A success status other than 200, such as 204, also reaches this point, with a
            // details object that has no exception set.
            throw new Exception(JsonConvert.SerializeObject(details));
            
        }


        /// <summary>
        /// The shape serialised into the exception message: the parsed server error, the status
        /// name and the numeric code.
        /// </summary>
        public class LordaliaExceptionDetails
        {
            public LordaliaException Exception;
            public string Type;
            public int Code;
        }
        /// <summary>
        /// Fields match the JSON error body the server returns, and InnerException nests the same
        /// shape.
        /// </summary>
        public class LordaliaException
        {
            public string Message;
            public string ExceptionMessage;
            public string ExceptionType;
            public string StackTrace;
            public LordaliaException InnerException;
        }
    }
    static class RestClientExtensions
    {
        /// <summary>
        /// True only for statuses 200 to 299 with the transport completed; for example, a 204 that
        /// completed gives true.
        /// </summary>
        public static bool IsSuccessful(this IRestResponse pResponse)
        {
            return (int)pResponse.StatusCode >= 200 && (int)pResponse.StatusCode <= 299
                && pResponse.ResponseStatus == ResponseStatus.Completed;
        }
    }
}
