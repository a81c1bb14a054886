/*
 * Sends HTTP requests through WebRequest and gives back either the response body as text or the
 * still-open response. Each public method builds a request with CreateRequest and sets its method
 * and, in most cases, a content type. Some also write a body to the request stream before calling
 * GetWebResponse, and the text readers then pull the whole body with ReadToEnd. Every framework
 * call goes through one of the small internal wrappers at the bottom. FetchResponse can install a
 * certificate callback on ServicePointManager, which holds it process-wide.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
public class HttpHelper
{
	/// <summary>
	/// Writes data as the request body and returns the response text. On any exception it sets
	/// success to false, prints the message to the console and returns that message instead.
	/// success is never set to true here, so the caller must set it beforehand to tell the two
	/// outcomes apart.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string PostText(string url, string data, ref bool success)
	{
		string result;
		// Kept outside the try so the finally can release them when a step throws.
		StreamWriter writer = null;
		HttpWebResponse response = null;
		try
		{
			HttpWebRequest request = (HttpWebRequest)CreateRequest(url);
			SetMethod(request, Module.en<string>(1496061874));
			SetContentType(request, Module.en<string>(1716628212));
			// Length is the UTF-8 byte count of data, not its character count; e.g. "é" is 1 char
			// but 2 bytes.
			SetContentLength(request, GetByteCount(GetUtf8Encoding(), data));
			writer = CreateStreamWriter(GetRequestStream(request), GetEncoding(Module.er<string>(-993949883)));
			WriteText(writer, data);
			// The writer is closed before GetWebResponse so the body is flushed and the request
			// stream is finished before the response is requested.
			CloseWriter(writer);
			response = (HttpWebResponse)GetWebResponse(request);
			Stream responseStream = GetResponseStream(response);
			StreamReader reader = CreateStreamReader(responseStream, GetEncoding(Module.er<string>(1036841002)));
			string text = ReadToEnd(reader);
			CloseReader(reader);
			CloseStream(responseStream);
			result = text;
		}
		catch (Exception ex)
		{
			success = false;
			WriteConsole(GetExceptionMessage(ex));
			result = GetExceptionMessage(ex);
		}
		finally
		{
			if (writer != null)
			{
				// Disposing a writer already closed at step 29 does nothing more; this covers
				// exceptions thrown before that close ran.
				DisposeItem(writer);
			}
			if (response != null)
			{
				DisposeItem(response);
			}
		}
		return result;
	}

	/// <summary>
	/// Errors are not caught here and propagate to the caller; the response is released first.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetText(string url, string query)
	{
		// An empty query leaves the url unchanged. Any other query, null included, is appended
		// after a separator string; null concatenates as empty text, leaving just url plus
		// separator.
		HttpWebRequest request = (HttpWebRequest)CreateRequest(Concatenate(url, (AreEqual(query, "")) ? "" : Module.ep<string>(-441022595), query));
		SetMethod(request, Module.eo<string>(-276221581));
		SetContentType(request, Module.en<string>(1716628212));
		HttpWebResponse response = (HttpWebResponse)GetWebResponse(request);
		try
		{
			Stream responseStream = GetResponseStream(response);
			StreamReader reader = CreateStreamReader(responseStream, GetEncoding(Module.eo<string>(1691320736)));
			string text = ReadToEnd(reader);
			CloseReader(reader);
			CloseStream(responseStream);
			return text;
		}
		finally
		{
			DisposeItem(response);
		}
	}

	/// <summary>
	/// Returns the unread response, which the caller must dispose. For a url that starts with the
	/// checked prefix (case-insensitive), it first installs ValidateServerCertificate and forces
	/// HTTP/1.0.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static HttpWebResponse FetchResponse(string url)
	{
		HttpWebRequest request = null;
		if (StartsWithText(url, Module.en<string>(212614693), StringComparison.OrdinalIgnoreCase))
		{
			// ServicePointManager keeps this callback after the method returns, so it also covers
			// later requests in the process.
			SetCertificateValidation(new RemoteCertificateValidationCallback(ValidateServerCertificate));
			request = (CreateRequest(url) as HttpWebRequest);
			SetProtocolVersion(request, System.Net.HttpVersion.Version10);
		}
		else
		{
			request = (CreateRequest(url) as HttpWebRequest);
		}
		SetMethod(request, Module.er<string>(126525181));
		return GetWebResponse(request) as HttpWebResponse;
	}

	/// <summary>
	/// Sends the parameters URL-encoded in the body and returns the open response for the caller to
	/// dispose; a null or empty dictionary sends no body.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	public static HttpWebResponse PostForm(string url, IDictionary<string, string> parameters)
	{
		HttpWebRequest request = null;
		if (StartsWithText(url, Module.en<string>(212614693), StringComparison.OrdinalIgnoreCase))
		{
			request = (CreateRequest(url) as HttpWebRequest);
		}
		else
		{
			request = (CreateRequest(url) as HttpWebRequest);
		}
		SetMethod(request, Module.eo<string>(430760166));
		SetContentType(request, Module.ep<string>(473856608));
		if (parameters != null && parameters.Count != 0)
		{
			StringBuilder buffer = CreateStringBuilder();
			int index = 0;
			foreach (string key in parameters.Keys)
			{
				// The first pair uses its own format string and every later pair uses another.
				// With three keys, index 0 takes the first format and indices 1 and 2 the second,
				// in the dictionary's key order.
				if (index > 0)
				{
					AppendFormatted(buffer, Module.eq<string>(-1793976628), WebUtility.UrlEncode(key), WebUtility.UrlEncode(parameters[key]));
				}
				else
				{
					AppendFormatted(buffer, Module.ep<string>(1375572679), WebUtility.UrlEncode(key), WebUtility.UrlEncode(parameters[key]));
				}
				index++;
			}
			// Names and values are URL-encoded above, so the body is plain ASCII.
			byte[] bytes = GetBytesOf(GetAsciiEncoding(), ToText(buffer));
			Stream stream = GetRequestStream(request);
			try
			{
				WriteBytes(stream, bytes, 0, bytes.Length);
			}
			finally
			{
				if (stream != null)
				{
					// The request stream is disposed before GetWebResponse so the body is complete
					// when the response is requested.
					DisposeItem(stream);
				}
			}
		}
		GetValuesOf(GetHeaders(request), Module.er<string>(-1017176166));
		return GetWebResponse(request) as HttpWebResponse;
	}

	/// <summary>
	/// Decodes the whole body as UTF-8 and disposes only the stream; the response itself stays with
	/// the caller.
	/// </summary>
	public static string ReadResponseText(HttpWebResponse response)
	{
		Stream stream = GetResponseStream(response);
		try
		{
			return ReadToEnd(CreateStreamReader(stream, GetUtf8Encoding()));
		}
		finally
		{
			if (stream != null)
			{
				DisposeItem(stream);
			}
		}
	}

	/// <summary>
	/// Accepts a certificate only when no policy errors are reported; a name mismatch or a chain
	/// error rejects it and the request fails.
	/// </summary>
	private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
	{
		if (errors == SslPolicyErrors.None)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// These wrappers each make one framework call with no checks of their own, so null arguments
	/// raise the framework's exceptions.
	/// </summary>
	internal static WebRequest CreateRequest(string url)
	{
		return WebRequest.Create(url);
	}

	internal static void SetMethod(WebRequest request, string method)
	{
		request.Method = method;
	}

	internal static void SetContentType(WebRequest request, string contentType)
	{
		request.ContentType = contentType;
	}

	internal static Encoding GetUtf8Encoding()
	{
		return Encoding.UTF8;
	}

	internal static int GetByteCount(Encoding encoding, string text)
	{
		return encoding.GetByteCount(text);
	}

	internal static void SetContentLength(WebRequest request, long length)
	{
		request.ContentLength = length;
	}

	internal static Stream GetRequestStream(WebRequest request)
	{
		return request.GetRequestStream();
	}

	internal static Encoding GetEncoding(string name)
	{
		return Encoding.GetEncoding(name);
	}

	internal static StreamWriter CreateStreamWriter(Stream stream, Encoding encoding)
	{
		return new StreamWriter(stream, encoding);
	}

	internal static void WriteText(TextWriter writer, string text)
	{
		writer.Write(text);
	}

	internal static void CloseWriter(TextWriter writer)
	{
		writer.Close();
	}

	internal static WebResponse GetWebResponse(WebRequest request)
	{
		return request.GetResponse();
	}

	internal static Stream GetResponseStream(WebResponse response)
	{
		return response.GetResponseStream();
	}

	internal static StreamReader CreateStreamReader(Stream stream, Encoding encoding)
	{
		return new StreamReader(stream, encoding);
	}

	internal static string ReadToEnd(TextReader reader)
	{
		return reader.ReadToEnd();
	}

	internal static void CloseReader(TextReader reader)
	{
		reader.Close();
	}

	internal static void CloseStream(Stream stream)
	{
		stream.Close();
	}

	internal static string GetExceptionMessage(Exception ex)
	{
		return ex.Message;
	}

	internal static void WriteConsole(string text)
	{
		Console.Write(text);
	}

	internal static bool AreEqual(string left, string right)
	{
		return left == right;
	}

	internal static string Concatenate(string first, string second, string third)
	{
		return first + second + third;
	}

	internal static bool StartsWithText(string text, string prefix, StringComparison comparison)
	{
		return text.StartsWith(prefix, comparison);
	}

	internal static void SetCertificateValidation(RemoteCertificateValidationCallback callback)
	{
		ServicePointManager.ServerCertificateValidationCallback = callback;
	}

	internal static void SetProtocolVersion(HttpWebRequest request, Version version)
	{
		request.ProtocolVersion = version;
	}

	internal static StringBuilder CreateStringBuilder()
	{
		return new StringBuilder();
	}

	internal static StringBuilder AppendFormatted(StringBuilder builder, string format, object first, object second)
	{
		return builder.AppendFormat(format, first, second);
	}

	internal static void DisposeItem(IDisposable item)
	{
		item.Dispose();
	}

	internal static Encoding GetAsciiEncoding()
	{
		return Encoding.ASCII;
	}

	internal static string ToText(object value)
	{
		return value.ToString();
	}

	internal static byte[] GetBytesOf(Encoding encoding, string text)
	{
		return encoding.GetBytes(text);
	}

	internal static void WriteBytes(Stream stream, byte[] buffer, int offset, int count)
	{
		stream.Write(buffer, offset, count);
	}

	internal static WebHeaderCollection GetHeaders(WebRequest request)
	{
		return request.Headers;
	}

	internal static string[] GetValuesOf(NameValueCollection collection, string name)
	{
		return collection.GetValues(name);
	}
}
