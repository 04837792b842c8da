// Stand-in of the Unity engine: Resources, TextAsset, AssetBundle, asynchronous operations and WWW.
// Resources.Load gives a TextAsset for a file under the Resources folder (<path>.xml, .txt or .bytes)
// and a blank placeholder prefab for any other path (the project's art and prefabs are not here).
// An asset bundle file gives blank textures; a bundle made from memory gives a blank prefab.
// WWW is real HTTP; the host names of the code's URLs go where Engine.hostMap says, and a host that is
// not mapped is refused, so no run leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		private readonly string content;

		internal TextAsset(string content)
		{
			this.content = content;
		}

		public string text { get { return content; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		private readonly int createdFrame = Engine.frameCount;

		/** Done on the step after the one that started it. */
		public bool isDone { get { return Engine.frameCount > createdFrame; } }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		private readonly AssetBundle bundle;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			this.bundle = bundle;
		}

		public AssetBundle assetBundle { get { return isDone ? bundle : null; } }
	}

	public sealed class AssetBundle : Object
	{
		private bool holdsTextures;

		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path)) {
				return null;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.holdsTextures = true;
			return bundle;
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest(new AssetBundle());
		}

		public Object Load(string name)
		{
			Object asset = holdsTextures ? (Object)new Texture2D(1, 1) : GameObject.CreateAsset(name);
			asset.name = name;
			return asset;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public static class Resources
	{
		private static readonly string[] TEXT_EXTENSIONS = { ".xml", ".txt", ".bytes" };
		private static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			foreach (string extension in TEXT_EXTENSIONS) {
				string file = Path.Combine(Engine.resourcesPath, path + extension);
				if (File.Exists(file)) {
					TextAsset textAsset = new TextAsset(Encoding.UTF8.GetString(File.ReadAllBytes(file)));
					textAsset.name = Path.GetFileName(path);
					return textAsset;
				}
			}
			Object placeholder;
			if (!placeholders.TryGetValue(path, out placeholder)) {
				placeholder = GameObject.CreateAsset(Path.GetFileName(path));
				placeholders[path] = placeholder;
			}
			return placeholder;
		}

		/** A blank asset of the given type (a sound, say) at a path that holds no text file. */
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(GameObject)) {
				return Load(path);
			}
			Object placeholder;
			if (!placeholders.TryGetValue(path, out placeholder)) {
				placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
				placeholder.name = Path.GetFileName(path);
				placeholders[path] = placeholder;
			}
			return placeholder;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		internal static void ClearCache()
		{
			placeholders.Clear();
		}
	}

	public sealed class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly int createdFrame = Engine.frameCount;
		private Task<HttpResponseMessage> request;
		private bool completed;
		private string requestError;
		private byte[] body = new byte[0];

		public WWW(string url)
		{
			Start(url, null);
		}

		public WWW(string url, byte[] postData)
		{
			Start(url, postData);
		}

		private void Start(string url, byte[] postData)
		{
			Uri uri = new Uri(url);
			string target;
			if (!Engine.hostMap.TryGetValue(uri.Host, out target)) {
				Engine.Log("[www] refused " + url + ": host not mapped to this machine");
				requestError = "Couldn't resolve host name";
				completed = true;
				return;
			}
			string mapped = "http://" + target + uri.PathAndQuery;
			Engine.Log("[www] " + (postData == null ? "GET " : "POST ") + url + " -> " + mapped);
			HttpRequestMessage message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, mapped);
			if (postData != null) {
				message.Content = new ByteArrayContent(postData);
			}
			request = client.SendAsync(message);
			Engine.AddRequest(this);
		}

		internal void Complete(int timeoutMilliseconds)
		{
			if (completed) {
				return;
			}
			completed = true;
			try {
				if (!request.Wait(timeoutMilliseconds)) {
					requestError = "timeout";
					return;
				}
				HttpResponseMessage response = request.Result;
				body = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode) {
					requestError = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (AggregateException e) {
				requestError = e.InnerException.Message;
			}
		}

		/** Done on the step after the one that started it. */
		public bool isDone { get { return completed && Engine.frameCount > createdFrame; } }
		public string error { get { return isDone ? requestError : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public void Dispose()
		{
		}
	}
}
