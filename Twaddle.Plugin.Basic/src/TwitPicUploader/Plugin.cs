/*
 * Uploads a picture attached to a pending tweet and appends the returned link to the tweet text.
 * PreProcess looks for a PicturePath data item. Post reads that file into memory and builds a
 * multipart form holding the key, the message and the image. It sends the form through OAuth Echo,
 * so the upload service checks the user's credentials against the verification endpoint. The reply
 * XML is then scanned for a url element. Direct messages and post-processing are left unchanged.
 */
using System;
using System.IO;
using System.Xml;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.TwitPicUploader
{
	public class Plugin : IPendingItemProcessorPlugin
	{
		private const string kUrl = "http://api.twitpic.com/2/upload.xml";
		private const string kAPIKey = "YOUR_TWITPIC_API_KEY";
		private const string kAuthServiceProvider = "https://api.twitter.com/1/account/verify_credentials.json";

		private IDependencyResolver fResolver;

		#region IPendingItemProcessorPlugin Members

		public void Initialise(IDependencyResolver resolver)
		{
			fResolver = resolver;
		}

		public PreProcessResult PreProcess(IPendingTweet pending)
		{
			// Both a present and a non-empty path are needed; otherwise the tweet passes through
			// unchanged.
			if (pending.HasData<string>("PicturePath"))
			{
				string path = pending.GetData<string>("PicturePath");

				if (!string.IsNullOrEmpty(path))
				{
					// The message sent with the upload is the text before the link is added.
					Uri url = Post(pending.Content, path);

					if (url != null)
					{
						// For example, content "Look" with a returned url u becomes "Look u",
						// joined by a single space.
						pending.Content = string.Format("{0} {1}", pending.Content, url);
					}
				}
			}

			// Continue is returned even when the upload gave no url, so processing goes on with
			// the text unchanged.
			return PreProcessResult.Continue;
		}

		public void PostProcess(IPendingTweet pending, IStatus status)
		{
		}

		public PreProcessResult PreProcess(IPendingDirectMessage pending)
		{
			return PreProcessResult.Continue;
		}

		public void PostProcess(IPendingDirectMessage pending, IDirectMessage message)
		{
		}

		#endregion

		#region IPlugin Members

		public string Id
		{
			get { return "Twaddle.Plugin.Basic.TwitPicUploader"; }
		}

		public string Name
		{
			get { return "TwitPic image uploader"; }
		}

		public string Description
		{
			get { return "Allows uploading of images to the popular image sharing site TwitPic"; }
		}

		public IPluginConfiguration Configuration(IAppSettings settings)
		{
			return null;
		}

		/// <summary>
		/// Amount of data bandwidth usage, Between 0 and 3
		/// </summary>
		public UsageAmount Data
		{
			get { return UsageAmount.High; }
		}

		/// <summary>
		/// Amount of Memory Usage, Between 0 and 3
		/// </summary>
		public UsageAmount Memory
		{
			get { return UsageAmount.Medium; }
		}

		/// <summary>
		/// Amount of CPU Usage, Between 0 and 3
		/// </summary>
		public UsageAmount CPU
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount Battery
		{
			get { return UsageAmount.Medium; }
		}

		public UsageAmount Storage
		{
			get { return UsageAmount.None; }
		}

		#endregion

		/// <summary>
		/// Returns null when the reply holds no url element. A missing file or a failed request
		/// throws out of this method.
		/// </summary>
		private Uri Post(string message, string imagePath)
		{
			Uri url = null;
			IMultipartFormHttpRequestContent form = fResolver.Resolve<IMultipartFormHttpRequestContent>();
			form.AddParameter("key", kAPIKey);
			form.AddParameter("message", message);

			using (FileStream inFile = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
			{
				using (MemoryStream ms = new MemoryStream())
				{
					// Copies the file in 1024-byte chunks until Read returns 0; each write uses
					// only the bytes actually read.
					byte[] tempBuffer = new byte[1024];
					int actual = inFile.Read(tempBuffer, 0, tempBuffer.Length);

					while (actual > 0)
					{
						ms.Write(tempBuffer, 0, actual);
						actual = inFile.Read(tempBuffer, 0, tempBuffer.Length);
					}

					ms.Seek(0, SeekOrigin.Begin);
					// The content type is always sent as image/jpg, whatever the file's real
					// format.
					form.AddBinaryContent("media", "image/jpg", null, null, Path.GetFileName(imagePath), ms.ToArray());
				}
			}

			IUserInfo userInfo = fResolver.Resolve<IUserInfo>();
			IOAuth oauth = fResolver.Resolve<IOAuth>();

			string response = oauth.Echo(new Uri(kUrl), new Uri(kAuthServiceProvider), HTTPVerb.POST, userInfo.OAuthToken, userInfo.OAuthSecret, null, form);
			using (StringReader reader = new StringReader(response))
			{
				using (XmlTextReader xmlReader = new XmlTextReader(reader))
				{
					// A null XmlResolver stops the reader from fetching any external resources
					// that the reply refers to.
					xmlReader.XmlResolver = null;
					while (xmlReader.Read())
					{
						// If several url elements appear, the last one read is the one returned.
						if (string.Equals(xmlReader.Name, "url", StringComparison.CurrentCultureIgnoreCase))
						{
							url = new Uri(xmlReader.ReadElementContentAsString());
						}
					}
				}
			}

			return url;
		}
	}
}
