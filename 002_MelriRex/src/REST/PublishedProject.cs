using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MelriRex.REST
{
	/// <summary>
	/// One project published to the web, as listed by GET /api/publish-projects. Name, Url and the
	/// two lists notify, so a grid row shows the changes of a republish at once.
	/// </summary>
	public class PublishedProject : INotifyPropertyChanged
	{
		private string _name;
		private string _url;

		public string Id { get; set; }

		public string Name
		{
			get { return _name; }
			set { _name = value; OnPropertyChanged("Name"); }
		}

		public string Url
		{
			get { return _url; }
			set { _url = value; OnPropertyChanged("Url"); }
		}

		/// <summary>
		/// The HTML snippet that embeds the project in a web page (already HTML-decoded).
		/// </summary>
		public string EmbedCode { get; set; }

		public ObservableCollection<string> Files { get; } = new ObservableCollection<string>();

		/// <summary>
		/// The project's tags.
		/// </summary>
		public ObservableCollection<string> Labels { get; } = new ObservableCollection<string>();

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
