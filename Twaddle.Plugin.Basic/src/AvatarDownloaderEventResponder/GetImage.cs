/*
 * Downloads the whole body at a URL into a byte array, as a command that needs the network.
 * Perform creates a WebRequest, copies the response stream into a memory stream through a 512-byte
 * buffer, and hands back the collected bytes. Any exception on the way is swallowed and reported
 * only as a false return.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.AvatarDownloaderEventResponder
{
    public class GetImage : ICommand<byte[]>
    {
        public GetImage(string url)
        {
            fUrl    = url;
        }

        protected string Url
        {
            get { return fUrl;  }
            set { fUrl  = value; }
        }

        #region ICommand<byte[]> Members

        public string Id
        {
            get 
            {
                // The URL is part of the Id, so two commands for the same URL share an Id, e.g.
                // "GetImage_" followed by the URL.
                return string.Format( "GetImage_{0}", fUrl );
            }
        }

        public bool Perform(out byte[] result)
        {
            bool done   = false;
            // An out parameter must be assigned on every path, so result starts as null and stays
            // null if the request fails before the copy finishes.
            result      = null;
            try
            {
                //
                // make the request
                //
                WebRequest request  =  WebRequest.Create( fUrl );
                using( WebResponse response = request.GetResponse() )
                {
                    //
                    // then read everything that comes back
                    //
                    using( Stream responseStream = response.GetResponseStream() )
                    {
                        // read data out
                        using( MemoryStream memStream = new MemoryStream() )
                        {
                            byte[] buf   = new byte[512];
                            // Read returns 0 only at end of stream, which ends the loop; a short
                            // read writes just the bytesRead bytes it delivered.
                            int bytesRead = responseStream.Read( buf, 0, buf.Length );
                            while( bytesRead > 0 )
                            {
                                memStream.Write( buf, 0, bytesRead );
                                Array.Clear( buf, 0, bytesRead );
                                bytesRead = responseStream.Read( buf, 0, buf.Length );
                            }
                            
                            result = memStream.ToArray();
                        }
                    }
                }
                done = true;
            }
            catch
            {
                // A bad URL, a network failure or a read error all end here and differ only in
                // that nothing is returned.
                done       = false;
            }

            return done;
        }

        public bool RequiresNetwork
        {
            get { return true; }
        }

        #endregion

        private string fUrl;
    }
}
