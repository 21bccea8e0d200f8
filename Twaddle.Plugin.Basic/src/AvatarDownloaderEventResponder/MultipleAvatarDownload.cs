/*
 * Runs a batch of avatar image downloads as one command. Requests are collected with AddRequest
 * before the command runs. Perform then fetches each URL in the order added and records success
 * and bytes on the same DownloadInfo objects it returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.AvatarDownloaderEventResponder
{
    public class MultipleAvatarDownload : ICommand<List<DownloadInfo>>
    {
        private List<DownloadInfo> fDownloads = new List<DownloadInfo>();

        public void AddRequest(long userId, Uri url)
        {
            fDownloads.Add(new DownloadInfo(userId, url));
        }

        #region ICommand<List<DownloadInfo>> Members

        public string Id
        {
            get
            {
                // The Id lists every queued user id in the order added, each followed by an
                // underscore; for users 5 then 9 it is "MultipleAvatarDownload_5_9_", so two
                // batches for the same users share an Id.
                StringBuilder sb = new StringBuilder("MultipleAvatarDownload_");

                foreach(DownloadInfo download in fDownloads)
                {
                    sb.Append(String.Format("{0}_", download.UserId));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Every request, failed ones too, is added to result, so the downloads that worked are
        /// handed on even when others failed.
        /// </summary>
        public bool Perform(out List<DownloadInfo> result)
        {
            result = new List<DownloadInfo>();

            GetImage getImageCommand;
            byte[] data;

            foreach (DownloadInfo req in fDownloads)
            {
                // Each image is fetched one after another on the calling thread with its own
                // GetImage command. data is reset to null first, so a failed fetch never carries
                // over the bytes of the previous request.
                getImageCommand = new GetImage(req.URL.ToString());
                data = null;
                req.Success = getImageCommand.Perform(out data);
                req.Data = data;
                result.Add(req);
            }

            // The batch as a whole reports success whatever the single results were; callers must
            // check each DownloadInfo.Success.
            return true;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion
    }
}
