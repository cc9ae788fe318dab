/*
 * Downloads one file as parallel HTTP byte-range requests into offset-named chunk files in a fresh
 * temp folder, joins them in offset order and runs the result silently. The constructor starts
 * every request, and callbacks on worker threads write chunks and hand progress or failure to the
 * UI thread through the Dispatcher. The UI-thread side adds up bytes and assembles once the total
 * equals FileSize. The _done flag makes every later progress or failure call a no-op after cancel,
 * completion or the first reported failure.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using System.Net;
using System.Diagnostics;

namespace Updater {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        public MainWindow(string updateMessage, Version newVersion, Uri downloadUri, int filesize, string productName) {
            UpdateMessage = updateMessage;
            NewVersion = newVersion;
            DownloadUri = downloadUri;
            FileSize = filesize;
            ProductName = productName;
            InitializeComponent();
            try {

                // A random folder keeps the offset-named chunk files apart from other files.
                _downloadFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(_downloadFolder);

                // Ranges are inclusive and about a tenth of the file each, with the remainder
                // folded into the last range. Example: FileSize 1009 gives chunkSize 100, ranges
                // 0-99 through 800-899, then 900 + 150 is not below 1009, so the last range is
                // 900-1008.
                int chunkSize = FileSize / 10;
                int chunkEnd = 0;

                for (int chunkStart = 0; chunkStart < FileSize; chunkStart = chunkEnd + 1) {
                    var req = (HttpWebRequest)WebRequest.Create(DownloadUri);
                    if (chunkStart + chunkSize + (chunkSize / 2) < FileSize)
                        chunkEnd = chunkStart + chunkSize - 1;
                    else
                        chunkEnd = FileSize - 1;
                    req.AddRange(chunkStart, chunkEnd);
                    // The range and retry count travel with the request as its async state.
                    req.BeginGetResponse(DownloadResponseCallback, new DownloadRequest(this, req, chunkStart, chunkEnd,0));
                }

                // Callbacks reach the window only through Dispatcher.BeginInvoke, so their UI work
                // queues behind this constructor.
                UpdateMessageLabel.Content = string.Format(Updater.Properties.Resources.DownloadingUpdate, ProductName, NewVersion);
            }
            catch (Exception e) {
                ReportFailure(e);
            }
        }

        private class DownloadRequest {
            public DownloadRequest(MainWindow window, HttpWebRequest req, long start, long end,int retries) {
                Window = window;
                Request = req;
                StartRange = start;
                EndRange = end;
                RetryCount = retries;
            }
            public MainWindow Window { get; set; }
            public HttpWebRequest Request { get; set; }
            public long StartRange { get; set;}
            public long EndRange { get; set; }
            public int RetryCount { get; set; }
        }

        public delegate void DownloadProgressHandler(long bytesRead);
        public delegate void DownloadFailureHandler(Exception e);

        /// <summary>
        /// Holds one chunk file per range, named by the range's start offset.
        /// </summary>
        private string _downloadFolder;
        /// <summary>
        /// Bytes from completed chunks, changed only on the UI thread.
        /// </summary>
        private decimal _fileProgress = 0;
        private bool _done = false;


        /// <summary>
        /// Setting _done makes queued progress and failure calls do nothing; requests already sent
        /// keep running.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            _done = true;
            this.Close();
        }

        private void DownloadResponseCallback(IAsyncResult result) {
            var dr = (DownloadRequest)result.AsyncState;
            var req = dr.Request;
            var window = dr.Window;
            var start = dr.StartRange;
            var end = dr.EndRange;
            var retryCount = dr.RetryCount;
            try {
                var resp = (HttpWebResponse)req.EndGetResponse(result);
                object[] progressValue = new object[1];
                using (Stream stream = resp.GetResponseStream()) {
                    using (FileStream fs = File.Open(Path.Combine(_downloadFolder,start.ToString()), FileMode.Create)) {
                        stream.CopyTo(fs);
                        // A chunk whose length differs from its range is deleted and requested
                        // again with a higher count. Counts run from 0, so the fifth short result
                        // (count 4) throws instead.
                        if (fs.Length != ((end - start) + 1)) {
                            string filename = fs.Name;
                            fs.Close();
                            File.Delete(filename);
                            if (retryCount > 3) {
                              throw new Exception("Problem downloading");
                            }
                            req = (HttpWebRequest)WebRequest.Create(DownloadUri);
                            req.AddRange(start, end);
                            req.BeginGetResponse(DownloadResponseCallback, new DownloadRequest(this,req,start,end,retryCount + 1));
                            return;
                        }
                        // Only a chunk of the exact range length reports progress, once per range.
                        progressValue[0] = fs.Length;
                    }
                }
                    window.Dispatcher.BeginInvoke(new DownloadProgressHandler(this.DownloadProgressChanged), progressValue);
                
            }
            catch (Exception e) {
                object[] output = new object[1];
                output[0] = e;
                // Errors, including the retry limit, are passed to ReportFailure on the UI thread.
                window.Dispatcher.BeginInvoke(new DownloadFailureHandler(this.ReportFailure), output);
            }
        }


        private void DownloadProgressChanged(long bytesRead) {
            if (_done)
                return;
            
            _fileProgress += bytesRead;
            // Example: with FileSize 1009, the first 100-byte chunk sets the bar to about 9.91.
            DownloadProgressBar.Value = (double)((_fileProgress * 100) / FileSize);
            // Assembly starts only when the summed chunk lengths equal FileSize exactly.
            if (_fileProgress == FileSize){
                try {
                    List<string> list = new List<string>(Directory.EnumerateFiles(_downloadFolder));
                    // Sorts by numeric offset, since text order would put "100" before "20".
                    list.Sort(delegate(string x, string y) { 
                        string xname = Path.GetFileName(x);
                        string yname = Path.GetFileName(y);
                        int xoffset = Convert.ToInt32(xname);
                        int yoffset = Convert.ToInt32(yname);
                        return xoffset - yoffset; 
                    });
                    string updateExe = Path.Combine(_downloadFolder, ProductName + "Setup.exe");
                    
                    using (FileStream fs = File.Open(updateExe, FileMode.Create)) {
                        foreach (string s in list) {
                            // Each chunk is appended and then deleted, leaving only the joined
                            // file.
                            using (FileStream chunkfs = File.Open(s, FileMode.Open)) {
                                chunkfs.CopyTo(fs);
                                chunkfs.Close();
                                File.Delete(s);
                            }
                        }
                    }
                    // The joined file is started with the "/VERYSILENT" argument before the window
                    // closes.
                    Process.Start(updateExe, "/VERYSILENT");
                    _done = true;
                    this.Close();
                }
                catch (Exception e) {
                    ReportFailure(e);
                }
            }
            
        }

        /// <summary>
        /// Only the first failure is shown. A WebException other than ProtocolError gets the
        /// connection message; HTTP error responses and every other exception show their message
        /// with the download host.
        /// </summary>
        private void ReportFailure(Exception e) {
            if (_done)
                return;
            _done = true;
            if (e is WebException && (e as WebException).Status != WebExceptionStatus.ProtocolError)
                MessageBox.Show(Updater.Properties.Resources.InternetConnectionError);
            else
                MessageBox.Show(string.Format(Updater.Properties.Resources.UpdateFailed, e.Message,DownloadUri.Host));
            this.Close();
        }

        public string UpdateMessage {
            get;
            set;
        }

        public Version NewVersion {
            get;
            set;
        }

        public Uri DownloadUri {
            get;
            set;
        }

        /// <summary>
        /// Must equal the server's byte count, since both chunking and completion depend on it.
        /// </summary>
        public int FileSize {
            get;
            set;
        }

        public string ProductName {
            get;
            set;
        }
    }
}
