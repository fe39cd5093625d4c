/*
 * Implements IFentevoCommunicationStream over TCP by handing every operation to a TCPConnection
 * held in a process-wide pool keyed by host and port. Open must run first: it reads Host, Port and
 * an optional timeout from the settings and connects. Every later Write, Read, Clear and Close
 * goes through the pooled connection for that key. Write retries failed sends, Read reports most
 * socket failures as TimeoutException, and each failure is logged through the message logger.
 */
using System;
using System.Net.Sockets;
using Fentevo.FentevoLib.Logger;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace PelmeRia
{
	public class FentevoSocketCommunicationStream: IFentevoCommunicationStream
	{
		private string hostname;
		private int port;
		private IMessageLog logger = null;
		private int timeout = 2000;

		/// <summary>
		/// Shared by all instances, so two streams opened to the same host and port use one
		/// TCPConnection. Close disposes that shared object but leaves its entry in the pool.
		/// </summary>
		private static ConcurrentDictionary<string, TCPConnection> connectionPool = new ConcurrentDictionary<string, TCPConnection>();
		/// <summary>
		/// Built from hostname and port, so the connection property cannot reach the right entry
		/// until Open has set both.
		/// </summary>
		private string connectionKey { get { return hostname + ":" + port; } }
		private TCPConnection connection { get {
				TCPConnection connection = null;
				connectionPool.TryGetValue(connectionKey, out connection);

				return connection;
			} set {
				connectionPool[connectionKey] = value;
			} }

		public FentevoSocketCommunicationStream()
		{
			logger = MessageLogFactory.GetMessageLogger();
		}

		public void Open(FentevoData settings)
		{
			hostname = settings.Get("Host");
			// Convert.ToUInt16 throws for text that is not numeric or lies outside 0 to 65535. The
			// same limit applies to the optional timeout, which otherwise stays 2000.
			port = Convert.ToUInt16(settings.Get("Port"));

			string tmp;
			if (settings.TryGetValue("ComCommunicationTimeout", out tmp))
			{
				timeout = Convert.ToUInt16(tmp);
			}

			Connect();
		}

		public static List<string> Enumerate()
		{
			List<string> tmp = new List<string>();
			return tmp;
		}

		public override string ToString()
		{
			return "Spider, NET, " + hostname;
		}

		/// <summary>
		/// Creates and stores a pooled connection only when none exists for the key, then connects
		/// it with the stored timeout. Any failure, including one from the constructor, is rethrown
		/// as FentevoExceptionCommunication carrying only the original message.
		/// </summary>
		private void Connect(bool wait = false)
		{
			try
			{
				if (connection == null)
				{
					connection = new TCPConnection(hostname, port);
				}
				connection.Connect(false, timeout);
			}
			catch (Exception ex)
			{
				throw new FentevoExceptionCommunication(ex.Message);
			}
		}

		public void SetStream(NetworkStream stream)
		{
		}

		public void SetReadTimeout(int timeout)
		{
		}

		public int GetReadTimeout()
		{
			return timeout;
		}

		public void Write(Byte[] buffer, int size)
		{
			Write(buffer, size, 0);
		}

		/// <summary>
		/// retry counts extra attempts: retry 2 gives up to three sends (i = 0, 1, 2), stopping at
		/// the first success. Failures before the last attempt are logged and retried at once. On
		/// the last attempt the exception escapes, with timed-out and not-connected socket errors
		/// turned into TimeoutException.
		/// </summary>
		public void Write(Byte[] buffer, int size, int retry)
		{
			int i = 0;

			while (i <= retry)
			{
				try
				{
					connection.Send(buffer, 0, size);
					break;
				}
				catch (ObjectDisposedException ex)
				{
					logger.LogMessage(Message.CommunicationFailed, "Socket write failed. IP=" + hostname + ":" + port.ToString(), "", "Write");
					if (i >= retry)
					{
						throw;
					}
				}
				catch (SocketException se)
				{
					logger.LogMessage(Message.CommunicationFailed, "Socket write failed. IP=" + hostname + ":" + port.ToString(), "", "Write");
					// The Winsock codes for timed out and not connected
					// become a TimeoutException only on the last attempt.
					if (se.ErrorCode == (int)SocketError.TimedOut || se.ErrorCode == (int)SocketError.NotConnected)
					{
						if (i >= retry)
						{
							throw new TimeoutException();
						}
					}
					if (i >= retry)
					{
						throw;
					}
				}
				catch (Exception ex)
				{
					logger.LogMessage(Message.CommunicationFailed, "Socket write failed. IP=" + hostname + ":" + port.ToString(), "", "Write", ex, -1);
					if (i >= retry)
					{
						throw;
					}
				}

				++i;
			}
		}

		public int Read(ref Byte[] buffer, int offset)
		{
			int x = 0;
			try
			{
				// Fills the buffer from offset to its end.
				x = connection.Receive(buffer, offset, buffer.Length - offset);
			}
			catch (ObjectDisposedException ex)
			{
				// Disposed-socket errors, and socket errors other than timed out or not connected,
				// are logged and swallowed. That leaves x at 0, so the caller sees them as the
				// TimeoutException below.
				logger.LogMessage(Message.CommunicationFailed, "Socket read failed. IP=" + hostname + ":" + port.ToString(), "", "Read");
			}
			catch (SocketException se)
			{
				logger.LogMessage(Message.CommunicationFailed, "Socket read failed. IP=" + hostname + ":" + port.ToString(), "", "Read");
				if (se.ErrorCode == (int)SocketError.TimedOut || se.ErrorCode == (int)SocketError.NotConnected)
				{
					throw new TimeoutException();
				}
			}
			catch (Exception ex)
			{
				logger.LogMessage(Message.CommunicationFailed, "Socket read failed. IP=" + hostname + ":" + port.ToString(), "", "Read", ex, -1);
				throw;
			}

			// A zero-byte receive is also reported as a timeout, so a normal return is always at
			// least one byte.
			if (x == 0)
			{
				throw new TimeoutException();
			}
			return x;
		}

		public void Clear()
		{
			connection.Clear();
		}

		public void Close()
		{
			connection.Dispose();
		}

		public void Dispose()
		{
			Close();
		}
	}
}
