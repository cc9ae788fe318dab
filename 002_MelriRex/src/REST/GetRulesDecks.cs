using System;
using System.Threading;

namespace MelriRex.REST
{
	/// <summary>
	/// Fetches the board houses' rules decks; the reply holds one list-item element per deck.
	/// </summary>
	public class GetRulesDecks : GetDataEndpoint
	{
		public GetRulesDecks(SendOrPostCallback consumer, object state)
			: base(new Uri(MelriRexURL, "/api/rules-decks"), consumer, state)
		{
			DoRequest();
		}
	}
}
