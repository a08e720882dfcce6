/*
 * Gets the current UTC time from NTP servers on a background thread and hands it to callbacks.
 * GetTime joins a running Worker as an extra listener, or replaces a finished one with a new
 * Worker. The Worker tries each entry of ntpServers in order and stops at the first answer later
 * than ReferenceTime. The private GetTime sends one UDP request and converts the reply's transmit
 * timestamp. Close stops the current worker and waits for its thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class NTPTimeCheck
{
    public delegate void OnGetTime(bool success, DateTime time);

	/// <summary>
	/// Any answer not later than this counts as a failure.
	/// </summary>
	private static DateTime _referenceTime = new DateTime(2015, 9, 1, 0, 0, 0);

    public static int ntpPort = 123;

    public static string[] ntpServers = new string[]
	{
		"0.dk.pool.ntp.org", "1.dk.pool.ntp.org",
		"2.dk.pool.ntp.org", "3.dk.pool.ntp.org",
		"0.de.pool.ntp.org", "1.de.pool.ntp.org",
		"2.de.pool.ntp.org", "3.de.pool.ntp.org"
	};

    /// <summary>
    /// Shared by every caller, so at most one query runs at a time.
    /// </summary>
    private static Worker currentWorker = null;

    public static DateTime ReferenceTime
    {
        get { return _referenceTime; }
    }

    public static void GetTime(OnGetTime method)
    {
        if (currentWorker != null)
        {
            if (currentWorker.IsRunning)
            {
                // A running query serves the new caller too, so every caller arriving during it
                // gets the same result.
                currentWorker.AddListener(method);
                return;
            }
            else
            {
                // A stopped worker is closed and replaced with a new one.
                currentWorker.Close();
                currentWorker = null;
            }
        }

        currentWorker = new Worker(method);
        currentWorker.Start();
    }

    public static void Close()
    {
        if(currentWorker != null)
            currentWorker.Close();

        currentWorker = null;
    }

    private static DateTime GetTime(string ntpServ)
    {
        byte[] ntpData = new byte[48];
        // The standard 48-byte NTP packet; only the first header byte is set and the rest stays
        // zero.
        ntpData[0] = 0x1B;

        // Only the first resolved address is used, and the socket is IPv4 only.
        IPAddress[] addresses = System.Net.Dns.GetHostEntry(ntpServ).AddressList;

        IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], ntpPort);
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        socket.Connect(ipEndPoint);
        // Receive gives up after 3000 ms with a SocketException, which the worker catches before
        // moving to the next server.
        socket.ReceiveTimeout = 3000;

        socket.Send(ntpData);
        socket.Receive(ntpData);

        socket.Close();

        // Bytes 40 and 44 hold the seconds and the fraction of the transmit timestamp, sent
        // big-endian, hence the swap.
        ulong intPart = (ulong)BitConverter.ToUInt32(ntpData, 40);
        ulong fractPart = (ulong)BitConverter.ToUInt32(ntpData, 44);

        intPart = SwapEndianness(intPart);
        fractPart = SwapEndianness(fractPart);

        // The fraction is a share of 2^32 of a second, so a fractPart of 0x80000000 adds 500 ms.
        var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

        // NTP seconds count from the UTC epoch built here.
        DateTime networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

        return networkDateTime;
    }

    /// <summary>
    /// Reverses the byte order of the low 32 bits: 0x01020304 becomes 0x04030201.
    /// </summary>
    private static uint SwapEndianness(ulong x)
    {
        return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
    }

    private class Worker
    {
        /// <summary>
        /// Checked between servers, so Close stops the loop once the server attempt in progress
        /// finishes.
        /// </summary>
        public bool IsRunning { get; private set; }

        private Thread currentThread;

        private OnGetTime onGetTimeEvent;

        public Worker(OnGetTime method)
        {
            IsRunning = false;
            onGetTimeEvent = method;
        }

        public void Start()
        {
            IsRunning = true;

            ThreadStart threadStart = new ThreadStart(DoGetTime);
            currentThread = new Thread(threadStart);
            currentThread.Start();
        }

        public void Close()
        {
            IsRunning = false;
            onGetTimeEvent = null;

            // DoGetTime calls Close on its own thread at the end, and skipping Join there keeps
            // the thread from waiting on itself. Called from another thread, Close blocks until
            // the query ends.
            if(currentThread != null && currentThread != Thread.CurrentThread)
            {
                currentThread.Join();
            }

            currentThread = null;
        }

        private void DoGetTime()
        {
            // If no server succeeds, callers get success false with either the last reply received
            // or, if none came, the local UtcNow.
            DateTime time = DateTime.UtcNow;
            bool success = false;

            for (int i = 0; i < NTPTimeCheck.ntpServers.Length; ++i)
            {
                if (IsRunning == false)
                    break;

                try
                {
                    time = NTPTimeCheck.GetTime(NTPTimeCheck.ntpServers[i]);
                }
                catch (Exception)
                {
                    // DNS, socket and timeout failures all move on to the next server.
                    continue;
                }

                if (NTPTimeCheck._referenceTime < time)
                {
                    success = true;
                    break;
                }
            }

            // Listeners run here, on the worker thread.
            if (onGetTimeEvent != null)
                onGetTimeEvent(success, time);
            Close();
        }

        public void AddListener(OnGetTime method)
        {
            onGetTimeEvent += method;
        }
    }
}
