/*
 * Loads text: remote URLs with an HTTP GET, and local paths by reading the file synchronously as
 * UTF-8.
 */
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Framework.Assets
{
	public class TextLoader : AssetLoader<string>
	{
		protected override UnityWebRequest GetWebRequest(string url) =>
			UnityWebRequest.Get(url + "?t=" + Random.value.ToString());

		protected override string GetContentFromWebRequest(UnityWebRequest webRequest) => webRequest.downloadHandler.text;

		/// <summary>
		/// No async operation is started for local files, because GetLocalDownload reads the file
		/// directly.
		/// </summary>
		protected override AsyncOperation InitializeLocalDownload(string url) => null;

		protected override string GetLocalDownload(AsyncOperation asyncOperation, string url)
		{
			// A missing file yields null.
			string result = null;
			if (File.Exists(url))
			{
				byte[] data = File.ReadAllBytes(url);
				result = Encoding.UTF8.GetString(data);
			}

			return result;
		}
	}
}
