using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Sends statsd lines ("name:value|type") over TCP to the metrics host, off the main thread.
/// </summary>
public class RealTimeTcpLogger
{
	/// <summary>
	/// The metrics host; empty sends nothing.
	/// </summary>
	public static string Host = "";
	public static int Port;

	public static void TrySend(string line)
	{
		if (Host == string.Empty)
			return;
		string host = Host;
		int port = Port;
		ThreadPool.QueueUserWorkItem(state => {
			try
			{
				using (TcpClient client = new TcpClient(host, port))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
					client.GetStream().Write(bytes, 0, bytes.Length);
				}
			}
			catch (System.Exception)
			{
			}
		});
	}
}
