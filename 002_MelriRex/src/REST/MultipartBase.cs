using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;

using CadCore;
using Framework;
using System.IO.Compression;
using System.Text;
using System.Xml.Serialization;

namespace MelriRex.REST
{
	/// <summary>
	/// Writes a multipart/form-data body: one part per file, then one per byte field, then the
	/// closing delimiter.
	/// </summary>
	public class MultipartBase : EndpointBase
	{
		private string Boundary;
		// Key is the Name field of the file upload "<input type="file" name=<<<>>>>

		// Item1 is the FileName field
		// Item2 is the Content-Type field
		// Item3 is whether we apply Content-Encoding: gzip to the file. Will be applied if "gzip"
		private Dictionary<string, Tuple<string, string, string>> FileData;

		// Key is the Name field of the file data
		// Value is the byte array of the data.
		private Dictionary<string, byte[]> Data;

		public MultipartBase(Uri endPoint, string method, Dictionary<string, Tuple<string, string, string>> fileData,
												Dictionary<string, byte[]> data, SendOrPostCallback consumer, object state)
			: base(endPoint, method, "multipart/form-data", consumer, state)
		{
			// Boundary is built from the current tick count in hex. It must not appear inside any
			// part's bytes.
			Boundary = "----------" + DateTime.Now.Ticks.ToString("x");

			FileData = fileData;
			Data = data;

			// Replaces the content type set by the base so that it carries the boundary.
			Request.ContentType = "multipart/form-data; boundary=" + Boundary;
		}

		protected override void SendRequestData(Stream stream)
		{
			// Every part starts with CRLF, "--" and the boundary. The leading CRLF also ends the
			// previous part's content.
			byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + Boundary + "\r\n");

			if (FileData != null)
			{
				string fileFormatString = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n";

				foreach (string key in FileData.Keys)
				{
					stream.Write(boundaryBytes, 0, boundaryBytes.Length);

					string str = string.Format(fileFormatString, key, FileData[key].Item1, FileData[key].Item2);
					byte[] bytes = null;

					if (FileData[key].Item3 == "gzip")
						str += "Content-Encoding: gzip\r\n\r\n";
					else
						str += "\r\n";

					bytes = System.Text.Encoding.UTF8.GetBytes(str);
					stream.Write(bytes, 0, bytes.Length);

					// Item1 is both the filename sent and the local path opened.
					using (FileStream fs = new FileStream(FileData[key].Item1, FileMode.Open, FileAccess.Read))
					{
						if (FileData[key].Item3 == "gzip")
						{
							// leaveOpen is true, so disposing flushes the gzip trailer but keeps
							// the request stream open for later parts.
							using (GZipStream compressionStream = new GZipStream(stream, CompressionMode.Compress, true))
								fs.CopyTo(compressionStream);
						}
						else
							fs.CopyTo(stream);
					}
				}
			}

			if (Data != null)
			{
				string dataFormatString = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n";

				foreach (string key in Data.Keys)
				{
					stream.Write(boundaryBytes, 0, boundaryBytes.Length);

					string str = string.Format(dataFormatString, key);
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);

					stream.Write(bytes, 0, bytes.Length);
					// Byte fields are written raw, with no Content-Type header.
					stream.Write(Data[key], 0, Data[key].GetLength(0));
				}
			}

			// The closing delimiter ends with two dashes. It is written even when there are no
			// parts.
			byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + Boundary + "--\r\n");
			stream.Write(trailer, 0, trailer.Length);
		}
	}
}
