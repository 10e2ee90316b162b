/*
 * Drives a CAN adapter held in unmanaged memory and runs up to two background loops on it: a
 * replay loop that sends frames from a ring buffer on a fixed timer grid, and a monitor loop that
 * drains received frames into another ring buffer. startReplay and startMonitoring check that the
 * adapter is online, clamp the timer period and start a thread on the shared static thread_func,
 * which picks its mode from the thread name. stopReplay and stopMonitoring clear the matching run
 * flag and join the thread. Replay end and replay errors reach a registered client through the
 * synchronization context captured when the object was built, and Dispose stops both loops before
 * the adapter memory is freed.
 */
#define DEBUG
using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace CmnDSValueAccessCore
{
	unsafe public partial class DCIAdapterBusNav : IDCIAdapterBusNav, IDisposable
	{
		/// <summary>
		/// Adapter structure in unmanaged memory, allocated by the constructor; Dispose(true) frees
		/// it and sets it to null, after which the null-checked members below return zero or false.
		/// </summary>
		private DSCDCIAdapter* m_ad = null;
		/// <summary>
		/// 1-based number of the replay pass in progress; the loop sets it to 1 at start and raises
		/// it on each buffer rewind, and replayPass returns it.
		/// </summary>
		private int m_pass = 0;
		/// <summary>
		/// Number of passes over the replay buffer; the loop rewinds the buffer until m_pass
		/// reaches this value.
		/// </summary>
		private int m_numPasses = 1;
		/// <summary>
		/// Replay limit in elapsed seconds, compared with rt1 in the loop; the default of 1.0e99 is
		/// so large that in practice only the pass count ends a replay.
		/// </summary>
		private double m_duration = 1.0e99;
		/// <summary>
		/// Seconds since replay start as of the last tick, written by the replay thread and read
		/// through replayActiveTime.
		/// </summary>
		private double m_replayActiveTime = 0;

		/// <summary>
		/// True while the replay loop is sending; it gates the single ReplayFinished notification
		/// and is cleared once replay runs out of time or passes.
		/// </summary>
		private bool m_ReplayConditionsValid = false;

		/// <summary>
		/// Run flag polled by the replay loop at each tick; stopReplay clears it to end the loop.
		/// </summary>
		private bool m_ReplayThreadOn = false;
		private int replayTimerResolutionMS = 0;
		private Thread m_ReplayThread = null;
		private IBusFrameRingBuffer m_replayBuffer = null;
		/// <summary>
		/// Timer reading in seconds at replay start, stored by the replay thread.
		/// </summary>
		private double m_tReplayRT0 = 0;

		private bool m_MonitorThreadOn = false;
		private int monitorTimerResolutionMS = 0;
		private Thread m_MonitorThread = null;
		private IBusFrameRingBuffer m_monitorBuffer = null;

		private CPrecisionTimer timer = new CPrecisionTimer();
		private object m_myLock = null;

		/// <summary>
		/// One preallocated frame object per adapter message slot, filled by the constructor.
		/// </summary>
		private ICanFrame[] frameArray = new ICanFrame[DSCDCIAdapter.MaxMessages];
		/// <summary>
		/// Captured on the thread that constructs the object, so completion callbacks are sent back
		/// to that thread's context; it is null when that thread had none.
		/// </summary>
		private SynchronizationContext m_syncContext = SynchronizationContext.Current;
		/// <summary>
		/// Notification target for replay end or error; the five-argument startReplay sets it, and
		/// stopReplay or the first delivered callback clears it.
		/// </summary>
		private IBusNavNotification m_client = null;

		public DCIAdapterBusNav(uint ulHwSerialNumber, uint ulBaudrate, uint ulControllerIndex)
		{
			// The adapter structure lives on the unmanaged heap; if Canif_name_init throws, the
			// finally block frees the block and the exception leaves the constructor.
			DSCDCIAdapter* ad = (DSCDCIAdapter*)Marshal.AllocHGlobal(sizeof(DSCDCIAdapter));
			bool constructed = false;

			try
			{
				if(ad != null)
				{
					ad->Canif_name_init(DSTEnumCanIfTypeTag.DSKTUnknown, ulHwSerialNumber, ulBaudrate, 0/*hw channel*/, 0, ulControllerIndex);
				}
				constructed = true;
			}
			finally
			{
				if(!constructed)
				{
					Marshal.FreeHGlobal((IntPtr)ad);
				}
			}
			m_ad = ad;

			m_ReplayThreadOn = false;
			m_MonitorThreadOn = false;
			m_myLock = new object();

			m_numPasses = 1;
			m_replayActiveTime = 0;
			m_pass = 0;
			m_duration = 1.0e99;

			for(int i=0; i<frameArray.Length; i++)
			{
				frameArray[i] = new DSCCanFrame(8);
			}
		}

		/// <summary>
		/// Used on the finalizer path; it switches the adapter offline before freeing its block.
		/// </summary>
		private void releaseAdapterOnFinalize()
		{
			if(m_ad != null)
			{
				m_ad->onlineState(false);
				if(m_ad != null)
				{
					m_ad->onlineState(false);
					Marshal.FreeHGlobal((IntPtr)m_ad);
				}
			}
		}

		private void releaseAdapter()
		{
			if (m_ad != null)
			{
				m_ad->onlineState(false);
				if (m_ad != null)
				{
					m_ad->onlineState(false);
					Marshal.FreeHGlobal((IntPtr)m_ad);
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		virtual public bool isOnline()
		{
			if(m_ad != null)
			{
				return m_ad->isOnline();
			}
			return false;
		}

		virtual public void goOffline()
		{
			// Replay is ended first, waiting up to the join timeout, so the replay thread does not
			// trip its offline check and report an error; a running monitor loop instead sees the
			// adapter offline on its next tick, logs the error and ends.
			this.stopReplay();
			if (m_ad != null)
			{
				m_ad->onlineState(false);
			}
		}

		virtual public string getUsedAdapterTypeName()
		{			
			return (new DSCStringMarshalingHelper()).charToString((sbyte*)(&(m_ad->m_adapterTypeString)));
		}

		virtual public uint getUsedHwSerialNumber()
		{
			if(m_ad != null)
			{
				return m_ad->m_hwSerialNumber;
			}
			return 0;
		}

		virtual public uint getUsedBaudrate()
		{
			if(m_ad != null)
			{
				return m_ad->m_baudrate;
			}
			return 0;
		}

		virtual public uint getUsedControllerIndex()
		{
			if(m_ad != null)
			{
				return m_ad->m_controllerIndex;
			}
			return 0;
		}

		virtual unsafe public long getTargetTimeTicks()
		{
			// Both bus loops time themselves with this clock; getTargetTime gives the same reading
			// in seconds.
			return this.timer.NowHighResTicks();
		}

		virtual public double getTargetTime()
		{
			return this.timer.TicksToSeconds(this.timer.NowHighResTicks());
		}

		[return: MarshalAs(UnmanagedType.U1)]
		virtual unsafe public bool flushReceiveQueue()
		{
			if(m_ad != null)
			{
				// True only when the adapter is online and its flush call returns 0.
				return m_ad->isOnline() && 0 == m_ad->FlushReceiveQueue();
			}
			return false;
		}

		unsafe virtual public uint NumTxErrors()
		{
			if(m_ad != null)
			{
				return m_ad->m_numTxErrors;
			}
			return 0;
		}
		unsafe virtual public uint NumRxErrors()
		{
			if(m_ad != null)
			{
				return m_ad->m_numRxErrors;
			}
			return 0;
		}
		unsafe virtual public uint NumRxErrorFrames()
		{
			if(m_ad != null)
			{
				return m_ad->m_numErrorFrames;
			}
			return 0;
		}
		unsafe virtual public uint NumTx()
		{
			if(m_ad != null)
			{
				return m_ad->m_numTx;
			}
			return 0;
		}
		unsafe virtual public uint NumRx()
		{
			if(m_ad != null)
			{
				return m_ad->m_numRx;
			}
			return 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		virtual unsafe public bool startReplay(int numPasses, double duration, IBusFrameRingBuffer rb, int timerResolutionMS)
		{
			// Checks run in this order: a missing or empty buffer, a replay already running,
			// storing the clamped period, then the online state; each failed check returns false
			// without starting a thread.
			if(null == rb)
			{//nothing to do
				return false;
			}
			if(0 == rb.Count)
			{//nothing to do
				return false;
			}

			// Don't go offline and do nothing and let call param errors clear the Simulation.Busnav.State.
			if (m_ReplayThreadOn)
			{
				return false;
			}

			// Periods at or below supportedMinTimerResolutionMS are raised to it: a request of 0
			// becomes 1 ms, while 20 stays 20 ms.
			if(timerResolutionMS > supportedMinTimerResolutionMS())
			{
				replayTimerResolutionMS = timerResolutionMS;
			}
			else
			{
				replayTimerResolutionMS = supportedMinTimerResolutionMS();
			}

			if(!this.isOnline())
			{//checks if offline
				return false;
			}

			m_duration = duration;
			m_numPasses = numPasses;
			m_replayBuffer = rb;

			m_ReplayThreadOn = true;
			// thread_func is static and gets this object as its start argument; the name "Replay"
			// makes it take the replay branch, since it tests only for "Monitor".
			m_ReplayThread = new Thread(thread_func);
			m_ReplayThread.Name = "Replay";
			m_ReplayThread.TrySetApartmentState(ApartmentState.STA);
			m_ReplayThread.Start(this);

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		virtual public bool startReplay(int numPasses, double duration, IBusFrameRingBuffer rb, int timerResolutionMS, IBusNavNotification client)
		{
			// The client is stored before any check, so it stays registered even when the start is
			// rejected.
			m_client = client;
			return startReplay(numPasses, duration, rb, timerResolutionMS);
		}

		/// Stops this object's replay thread.
		/// \return true if replay thread has been active before and was able to terminate within timeout; else false.
		[return: MarshalAs(UnmanagedType.U1)]
		virtual unsafe public bool stopReplay()
		{
			bool retVal = false;
			// Clearing the client first drops any finish or error callback that has not yet read
			// m_client.
			m_client = null;
			if(false == m_ReplayThreadOn)
			{
				return retVal;
			}
	
			Thread workThread = m_ReplayThread;
			if (null != workThread)
			{
				// The flag is cleared before the join so the loop exits at its next condition
				// check; Join returns false if the thread is still running after the timeout.
				m_ReplayThreadOn = false;
			    retVal = workThread.Join(10000/* timeout msec */);
			}
			else
			{
				retVal = false;
			}
			
			return retVal;
		}

		virtual public int replayPass()
		{
			return m_pass;
		}

		virtual public double replayActiveTime()
		{
			return m_replayActiveTime;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		virtual public bool replayConditionsValid()
		{
			return m_ReplayConditionsValid;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		virtual unsafe public bool startMonitoring(IBusFrameRingBuffer rb, int timerResolutionMS)
		{
			// Same order as replay: a running monitor or an offline adapter returns false before
			// anything is stored.
			if(m_MonitorThreadOn)
			{//don't fire the same thread twice
				return false;
			}

			if(!this.isOnline())
			{//checks if offline
				return false;
			}

			if(timerResolutionMS > supportedMinTimerResolutionMS())
			{
				monitorTimerResolutionMS = timerResolutionMS;
			}
			else
			{
				monitorTimerResolutionMS = supportedMinTimerResolutionMS();
			}

			m_monitorBuffer = rb;

			m_MonitorThreadOn = true;
			// Named "Monitor" so thread_func takes the receive branch.
			m_MonitorThread = new Thread(thread_func);
			m_MonitorThread.Name = "Monitor";
			m_MonitorThread.TrySetApartmentState(ApartmentState.STA);
			m_MonitorThread.Start(this);

			return true;
		}

		/// Stops this object's monitor thread.
		/// \return true if monitor thread has been active before and was able to terminate within timeout; else false.
		[return: MarshalAs(UnmanagedType.U1)]
		virtual public bool stopMonitoring()
		{
			bool retVal = false;
			if(m_MonitorThreadOn)
			{
				m_MonitorThreadOn = false;
				retVal = m_MonitorThread.Join(10000/* timeout msec */);
			}
			else
			{
				retVal = false;
			}

			return retVal;
		}

		virtual public int supportedMinTimerResolutionMS()
		{
			return 1; // because we want to stay with full accuracy.
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool writeStat(String pathName)
		{
			bool retVal = false;
			return retVal;
		}

		private void SignalFinishedByWorkerContext(int code)
		{
			// The notification runs on a fresh thread so the worker never blocks on a synchronous
			// Send; code 1 means replay finished and 2 means an error.
			Thread t = new Thread(finished_thread);
			t.Name = "finished_thread";
			t.TrySetApartmentState(ApartmentState.STA);
			t.Start(code);
		}

		private void finished_thread(Object code_)
		{
			// Send runs call_client on the captured context and blocks this helper thread until it
			// returns; without a captured context, a default SynchronizationContext runs it
			// directly on this thread.
			SendOrPostCallback cb = new SendOrPostCallback(call_client);
			(m_syncContext ?? new SynchronizationContext()).Send(cb, code_);
		}

		private void call_client(Object code_)
		{
			int code = (int)code_;
			IBusNavNotification c = m_client;
			if(null != c)
			{
				
				if(code == 1)
				{
					c.ReplayFinished();
				}
				else if(code == 2)
				{
					c.InternalErrorOccured();
				}

				// Clearing the client means each registration receives at most one callback; codes
				// other than 1 or 2 also clear it.
				m_client = null;
			}
		}

		private static unsafe void thread_func(Object obj)
		{
			// The mode comes from the thread name: any name other than "Monitor" runs the replay
			// branch.
			DCIAdapterBusNav me = (DCIAdapterBusNav)obj;
			uint msg_counter = 0;
			ICanFrame canFrame = new DSCCanFrame(8);
			MMSleeper sleeper = new MMSleeper();
			bool isMonitor = ("Monitor" == Thread.CurrentThread.Name);

			try
			{
				me.m_pass = 1;
				// Timer reading at loop start; every tick time below is an offset from it.
				double timeOffset = me.getTargetTime();
				double timerPeriod = 0;
				double passStartTimeStamp = -1;
				double dequeueTimeOffset = -1;

				if(isMonitor)
				{
					timerPeriod = me.monitorTimerResolutionMS/1000.0;
				}
				else
				{
				    me.m_ad->m_can->_print();
					me.m_replayActiveTime = 0;
					timerPeriod = me.replayTimerResolutionMS/1000.0;

					// Replay times are measured from the first frame's timestamp: with a 10 ms
					// period and a first stamp of 5.0 s, the first tick sends frames stamped below
					// 5.0025 s.
					passStartTimeStamp = me.m_replayBuffer.DequeueTimeStamp;
					me.m_ReplayConditionsValid = false;
					me.m_tReplayRT0 = timeOffset;
					dequeueTimeOffset = timerPeriod * 0.25 + passStartTimeStamp;
				}

				double next_wake_time = (timerPeriod + timeOffset);

				msg_counter = 0;
				double rt1 = 0;
				double tickTime = 0;
				int timerFireTime = 0;
				int pass=0;

				// Snapshot of the adapter's error-frame count, used below to detect a new error
				// frame during replay.
				uint lastNumErrorFrames = me.NumRxErrorFrames();
				int unacknowledgedErrorFramesCounter = 0;

				// Also allow for forced end if replay in case of empty receive queue is running..
				// .. the thread wouldn't stop until numPasses is reached at goOffline..
				// Furthermore let the monitor loop run as long as monitor flag is not set to false.
				while(( isMonitor ? me.m_MonitorThreadOn : me.m_ReplayThreadOn))
				{
				    // An adapter that drops offline ends either loop through the catch block.
				    if (!me.m_ad->isOnline())
					{
						throw new Exception("CAN Adapter is not online.");
					}

					if (isMonitor)
					{//monitor thread writes, buffer gets occasionally read from outside
						// rx and save received objects							
						uint rxcounter = 0;

						uint ulReceived_items = 0;
						// Every frame received since the last tick is copied into the monitor
						// buffer; a rejected enqueue throws and ends monitoring.
						ICanFrame[] framesRx = me.canRx(ref ulReceived_items);

						for (uint idx=0; idx<ulReceived_items; idx++)
						{
							canFrame = framesRx[idx];
							if (!me.m_monitorBuffer.EnqueueBusFrame(canFrame))
							{
								throw new System.Exception("Enqueue bus frame failed.");
							}
							else
							{
								rxcounter++;
							}							
						}					
					}
					else
					{//update thread replay thread reads
						uint txcounter = 0;
						// The do/while(false) only gives break a target, so ending replay skips
						// the send step but still runs the tick timing below; the thread keeps
						// ticking until stopReplay clears the flag.
						do
						{
							// Ending by duration or by pass count sends ReplayFinished only while
							// m_ReplayConditionsValid is true, and clearing it stops later ticks
							// from sending it again.
							if (rt1 > me.m_duration)
							{
								if(me.m_ReplayConditionsValid)
								{
									me.SignalFinishedByWorkerContext(1);
								}
								me.m_ReplayConditionsValid = false;
								break;
							}

							// When the buffer is drained and passes remain, the read position is
							// rewound and passStartTimeStamp is shifted back by tickTime so the
							// new pass starts at the current tick: with tickTime 2.0 s and a first
							// stamp of 5.0 s it becomes 3.0 s, and with a 10 ms period this tick
							// sends frames below 5.0025 s.
							if(0 == me.m_replayBuffer.Count)
							{
								pass = me.m_pass;
								if(pass < me.m_numPasses)
								{
									me.m_pass = pass + 1;
									me.m_replayBuffer.ResetReadPos();
									passStartTimeStamp = me.m_replayBuffer.DequeueTimeStamp;
									passStartTimeStamp = passStartTimeStamp - tickTime;
									dequeueTimeOffset = tickTime + passStartTimeStamp + timerPeriod*0.25;
								}
								else
								{
									if(me.m_ReplayConditionsValid)
									{
										me.SignalFinishedByWorkerContext(1);
									}
									me.m_ReplayConditionsValid = false;
									break; // as long as conditions are good all passes will be played out.
								}
							}

							//check if it is still valid
							me.m_ReplayConditionsValid = true;

							me.m_replayActiveTime = rt1;
							// fire mp messages from ringbuffer
							while (me.m_replayBuffer.DequeueTimeStamp < dequeueTimeOffset && me.m_replayBuffer.DequeueBusFrame(canFrame))
							{
                                // Replay candata only.
                                if (!(canFrame.FrameType == eBusFrameType.CAN_STD || canFrame.FrameType == eBusFrameType.CAN_EXT))
                                {
                                    continue;
                                }

                                // Check if a new negativ Ack has been received
								if (me.NumRxErrorFrames() > lastNumErrorFrames)
								{
									lastNumErrorFrames = me.NumRxErrorFrames();

									// Reset counter to send a new message again, if still errors.
									unacknowledgedErrorFramesCounter = 0;
								}
								else if (0 != unacknowledgedErrorFramesCounter)
								{
									// Do not send an frame, yet.
									unacknowledgedErrorFramesCounter--;
									continue;
								}

								// Read CAN frames from ring buffer and sent them to the adapter.
								if (me.canTx(canFrame))
                                {
                                    txcounter++;
								}
							}
						} while (false);
					}

					// A frames timestamp is the bus position after the frame so its added to dequeue absolute timestamp in order to have isolated marked frames
					// A Frame of replaytime t is valid although within replaytime t at timerPeriod*0.25 before replay of the frame.	
					rt1 = me.getTargetTime() - timeOffset;
					msg_counter++;
					tickTime = msg_counter * timerPeriod;
					dequeueTimeOffset = tickTime + passStartTimeStamp + timerPeriod*0.25;
					// Ticks lie on a fixed grid from timeOffset, so a slow tick does not shift
					// later ones: with a 10 ms period, timeOffset 100.0 s and msg_counter 3 the
					// wake time is 100.03 s, and a reading of 100.025 s gives a sleep of about 5
					// ms; a late tick gets zero or less and skips the sleep.
					next_wake_time = tickTime + timeOffset;
					timerFireTime = (int)((next_wake_time-me.getTargetTime())*1000.0);
					if (timerFireTime > 0)
					{
						sleeper.sleep((uint)(timerFireTime));
					}
				}
			}
			catch(Exception e)
			{
				// Monitor errors are logged and clear the monitor flag; replay errors go to the
				// client as code 2 instead.
				if (isMonitor)
				{		
					DiagnosticOutput.DiagnosticMessage("DCIAdapterBusNav", "MONITOR " + "thread_func exception: " + e.Message, 0);
					me.m_MonitorThreadOn = false;
				}
				else
				{
					Debug.WriteLine("REPLAY " + "thread_func exception: " + e.Message);						
					me.SignalFinishedByWorkerContext(2);
				}
			}	
		}

		/// <summary>
		/// With disposing true, both loops are stopped before the adapter is switched offline and
		/// freed, because both loops dereference m_ad at each tick; the finalizer path only frees
		/// the adapter.
		/// </summary>
		[HandleProcessCorruptedStateExceptions] protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]  bool disposing)
		{
			if(disposing)
			{
				this.stopReplay();
				this.stopMonitoring();
				if(m_ad != null)
				{
					m_ad->onlineState(false);
					if(m_ad != null)
					{
						m_ad->onlineState(false);
						Marshal.FreeHGlobal((IntPtr)m_ad);
						m_ad = null;
					}
				}
			}
			else 
			{
				releaseAdapterOnFinalize();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		~DCIAdapterBusNav()
		{
			Dispose(false);
		}
	}

		// end of class

}
