/*
 * Fills the help window's area with video links. FillArea loads the list into a shared static
 * field, from a download under BrandUtils.DownloadURL or, if that fails, from HelpVideosXML.xml
 * beside the program. It then adds a CategoryView per category and an ItemView per video. Each
 * item's button carries the video name in its Tag, and a click looks that name up in the current
 * list and opens its link.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using CadCore;

namespace MelriRex.HelpResources.HelpVideos
{
	public static class HelpVideos
	{
		private static HelpVideosList _listOfHelpVideos = new HelpVideosList();

		#region STATIC METHODS

		public static void FillArea(HelpResources helpResources)
		{
			LoadVideos();
			helpResources.AreaName.Text = _listOfHelpVideos.Name;
			foreach (var category in _listOfHelpVideos.Categories)
			{
				var categoryView = new CategoryView { CategoryName = { Text = category.Name }, Tag = _listOfHelpVideos.Name };
				helpResources.AreaPanel.Children.Add(categoryView);
				foreach (var itemView in category.HelpVideosItems.Select(item => new ItemView
				{
					NameTextBlock = { Text = item.Name },
					Action = { Content = _listOfHelpVideos.Action, Tag = item.Name },
					Duration = {Text = item.Duration}
				}))
				{
					// The lookup uses the most recently loaded list, not necessarily the one these
					// views were built from.
					itemView.Action.Click += delegate { StartHelpVideos((string)itemView.Action.Tag); };
					categoryView.Items.Children.Add(itemView);
				}
			}
		}

		private static void LoadVideos()
		{
			string s = null;
			var client = new WebClient();
			try
			{
				// Any download error leaves s null, which selects the local file below.
				s = client.DownloadString(BrandUtils.DownloadURL + "/files/HelpVideosXML.xml");
			}
			catch (Exception)
			{
			}
			if (s != null)
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(s)))
				{
					var serializer = new XmlSerializer(typeof (HelpVideosList));
					_listOfHelpVideos = (HelpVideosList) serializer.Deserialize(reader);
				}
			}
			else
			{
				using (XmlReader xmlReader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HelpVideosXML.xml")))
				{
					var serializer = new XmlSerializer(typeof(HelpVideosList));
					_listOfHelpVideos = (HelpVideosList)serializer.Deserialize(xmlReader);
				}
			}
		}

		private static void StartHelpVideos(string helpVideosName)
		{
			HelpVideosSelect(helpVideosName);
		}
		
		private static void HelpVideosSelect(string helpVideosName)
		{
			HelpVideosItem helpVideosItem;
			foreach (var category in _listOfHelpVideos.Categories)
			{
				// Every category is searched, and each one holding an item of this name opens its
				// link.
				helpVideosItem = category.HelpVideosItems.FirstOrDefault(x => x.Name == helpVideosName);
				if (helpVideosItem == null) continue;
				// The link is URL-decoded first; anything that is not an absolute http or https
				// URI is skipped.
				var link = HttpUtility.UrlDecode(helpVideosItem.Link);
				if (!Uri.TryCreate(link, UriKind.Absolute, out var uri) ||
					(uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
					continue;
				Process.Start(uri.AbsoluteUri);
			}
		}
		#endregion
	}
}
