/*
 * Wraps one shared HttpClient in static helpers that send GET, POST and PUT requests with an
 * optional Authorization header and one optional extra header. The Basic and Bearer entry points
 * build the AuthenticationHeaderValue and pass it to SendGet, PostWithAuthHeader or Put, which
 * assemble the request and send it. The string variants then read the body as text. GET requests
 * also set the process-wide TLS protocol list before sending.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace k9x9vkWS94RyUyACi8
{
internal class HttpApiClient
{
	/// <summary>
	/// One client is reused by every call. Per-request headers go on each HttpRequestMessage rather
	/// than on DefaultRequestHeaders, so concurrent calls with different credentials do not affect
	/// each other.
	/// </summary>
	private static readonly HttpClient sharedHttpClient = new HttpClient();

	public static async Task<HttpResponseMessage> GetResponse(string url)
	{
		HttpResponseMessage httpResponseMessage = await HttpApiClient.SendGet(url, null, null, null);
		return httpResponseMessage;
	}

	public static async Task<HttpResponseMessage> GetResponseWithBasicAuth(string url, string username, string password)
	{
		// The credential is Base64.Encode of username, a separator from the string table, and
		// password. The scheme name also comes from the string table.
		HttpResponseMessage httpResponseMessage = await HttpApiClient.SendGet(url, new AuthenticationHeaderValue(StringTable.StringTable.WBPbIhuf66(128244), IxviVex.Base64.Encode(username + StringTable.StringTable.WBPbIhuf66(128258) + password)), null, null);
		return httpResponseMessage;
	}

	public static async Task<HttpResponseMessage> GetResponseWithBearerToken(string url, string token, string additionalHeader = null, string additionalHeaderValue = null)
	{
		HttpResponseMessage httpResponseMessage = await HttpApiClient.SendGet(url, new AuthenticationHeaderValue(StringTable.StringTable.WBPbIhuf66(128264), token), additionalHeader, additionalHeaderValue);
		return httpResponseMessage;
	}

	/// <summary>
	/// Callers own the returned response and should dispose it. A non-success status code is
	/// returned, not thrown. Network failures surface as exceptions from SendAsync.
	/// </summary>
	private static async Task<HttpResponseMessage> SendGet(string url, AuthenticationHeaderValue authHeader, string additionalHeader = null, string additionalHeaderValue = null)
	{
		HttpClient httpClient = HttpApiClient.sharedHttpClient;
		// This sets a static, process-wide setting on every GET. POST and PUT never set it, so
		// they use whatever value was last set by a GET or elsewhere.
		ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
		HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
		httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(StringTable.StringTable.WBPbIhuf66(128280)));
		if (authHeader != null)
		{
			httpRequestMessage.Headers.Authorization = authHeader;
		}
		// A null or whitespace-only name skips the extra header. HttpRequestHeaders.Add throws for
		// content headers such as Content-Type, so those cannot be passed here.
		if (!string.IsNullOrWhiteSpace(additionalHeader))
		{
			httpRequestMessage.Headers.Add(additionalHeader, additionalHeaderValue);
		}
		HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage);
		return httpResponseMessage;
	}

	/// <summary>
	/// The body is read whatever the status code, so an error page comes back as an ordinary
	/// string.
	/// </summary>
	private static async Task<string> GetString(string url, AuthenticationHeaderValue authHeader)
	{
		HttpResponseMessage httpResponseMessage = await HttpApiClient.SendGet(url, authHeader, null, null);
		string text = await httpResponseMessage.Content.ReadAsStringAsync();
		return text;
	}

	public static async Task<HttpResponseMessage> PostWithBasicAuth(string url, string username, string password, string content, string contentType = "application/json")
	{
		// This builds the same credential shape as GetResponseWithBasicAuth, then sends a POST
		// with no extra header.
		HttpResponseMessage httpResponseMessage = await HttpApiClient.PostWithAuthHeader(url, new AuthenticationHeaderValue(StringTable.StringTable.WBPbIhuf66(128316), IxviVex.Base64.Encode(username + StringTable.StringTable.WBPbIhuf66(128330) + password)), content, contentType, null, null);
		return httpResponseMessage;
	}

	/// <summary>
	/// Unlike SendGet, this never touches the TLS protocol setting before sending.
	/// </summary>
	public static async Task<HttpResponseMessage> PostWithAuthHeader(string url, AuthenticationHeaderValue authHeader, string content, string contentType = "application/json", string additionalHeader = null, string additionalHeaderValue = null)
	{
		HttpClient httpClient = HttpApiClient.sharedHttpClient;
		HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, url);
		if (authHeader != null)
		{
			httpRequestMessage.Headers.Authorization = authHeader;
		}
		httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(StringTable.StringTable.WBPbIhuf66(128336)));
		if (!string.IsNullOrWhiteSpace(additionalHeader))
		{
			httpRequestMessage.Headers.Add(additionalHeader, additionalHeaderValue);
		}
		// A null, empty or whitespace-only content string sends no body at all, and contentType is
		// then ignored. For example, a body of "  " produces a POST without a Content-Type header.
		if (!string.IsNullOrWhiteSpace(content))
		{
			httpRequestMessage.Content = new StringContent(content, Encoding.UTF8, contentType);
		}
		HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage);
		return httpResponseMessage;
	}

	public static async Task<HttpResponseMessage> PostWithBearerToken(string url, string token, string content, string contentType = "application/json", string additionalHeader = null, string additionalHeaderValue = null)
	{
		HttpResponseMessage httpResponseMessage = await HttpApiClient.PostWithAuthHeader(url, new AuthenticationHeaderValue(StringTable.StringTable.WBPbIhuf66(128372), token), content, contentType, additionalHeader, additionalHeaderValue);
		return httpResponseMessage;
	}

	/// <summary>
	/// The text is read through PostWithAuthHeader whatever the status code, and the response is
	/// not disposed here.
	/// </summary>
	private static async Task<string> PostForString(string url, AuthenticationHeaderValue authHeader, string content, string contentType = "application/json", string additionalHeader = null, string additionalHeaderValue = null)
	{
		HttpResponseMessage httpResponseMessage = await HttpApiClient.PostWithAuthHeader(url, authHeader, content, contentType, additionalHeader, additionalHeaderValue);
		string text = await httpResponseMessage.Content.ReadAsStringAsync();
		return text;
	}

	/// <summary>
	/// Put mirrors PostWithAuthHeader but uses the PUT method. Blank content again means no body.
	/// </summary>
	private static async Task<HttpResponseMessage> Put(string url, AuthenticationHeaderValue authHeader, string content, string contentType = "application/json", string additionalHeader = null, string additionalHeaderValue = null)
	{
		HttpClient httpClient = HttpApiClient.sharedHttpClient;
		HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Put, url);
		if (authHeader != null)
		{
			httpRequestMessage.Headers.Authorization = authHeader;
		}
		httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(StringTable.StringTable.WBPbIhuf66(128388)));
		if (!string.IsNullOrWhiteSpace(additionalHeader))
		{
			httpRequestMessage.Headers.Add(additionalHeader, additionalHeaderValue);
		}
		if (!string.IsNullOrWhiteSpace(content))
		{
			httpRequestMessage.Content = new StringContent(content, Encoding.UTF8, contentType);
		}
		HttpResponseMessage httpResponseMessage = await httpClient.SendAsync(httpRequestMessage);
		return httpResponseMessage;
	}

	/// <summary>
	/// This is the public way to PUT with an arbitrary or null auth header. Because it returns only
	/// the body text, the status code is lost to the caller.
	/// </summary>
	public static async Task<string> PutForString(string url, AuthenticationHeaderValue authHeader, string content, string contentType = "application/json", string additionalHeader = null, string additionalHeaderValue = null)
	{
		HttpResponseMessage httpResponseMessage = await HttpApiClient.Put(url, authHeader, content, contentType, additionalHeader, additionalHeaderValue);
		string text = await httpResponseMessage.Content.ReadAsStringAsync();
		return text;
	}

	public static async Task<HttpResponseMessage> PutWithBearerToken(string url, string token, string content, string contentType = "application/json", string additionalHeader = null, string additionalHeaderValue = null)
	{
		// The Bearer scheme name comes from the string table, and the token is sent unchanged as
		// the header parameter.
		HttpResponseMessage httpResponseMessage = await HttpApiClient.Put(url, new AuthenticationHeaderValue(StringTable.StringTable.WBPbIhuf66(128424), token), content, contentType, additionalHeader, additionalHeaderValue);
		return httpResponseMessage;
	}
}
}
