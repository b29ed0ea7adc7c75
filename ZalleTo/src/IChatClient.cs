/*
 * Contract for a chat client that runs a JavaScript string it is given.
 */
namespace ZalleTo {
using System.Net.Http;
using Newtonsoft.Json;

	public interface IChatClient {
		void EvalJs(string js);
	}
}
