/*
 * Describes one avatar download, with a user id and URL fixed at construction, plus a success flag
 * and a byte payload that stay false and null until set through their public setters.
 */
using System;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.AvatarDownloaderEventResponder
{
  public class DownloadInfo
  {
    private long fUserId;
    private Uri fUrl;
    private bool fSuccess;
    private byte[] fData;

    public DownloadInfo(long userId, Uri url)
    {
      fUserId = userId;
      fUrl = url;
      fSuccess = false;
      fData = null;
    }

    public long UserId
    {
      get { return fUserId; }
    }

    public Uri URL
    {
      get { return fUrl; }
    }

    public bool Success
    {
      get { return fSuccess; }
      set { fSuccess = value; }
    }

    public byte[] Data
    {
      get { return fData; }
      set { fData = value; }
    }
  }
}
