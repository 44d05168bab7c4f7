/*
 * Queues formatted log lines from any caller and writes them on one background thread to the
 * console, and also to an appended file when Start was given a path. Start sets the minimum
 * severity, log stamps, filters and enqueues lines, and the consumer drains the queue. Stop closes
 * the queue and waits for it to drain before the consumer is let finish. Instance is a shared
 * default that can be replaced.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace DalroDex
{
  public class Logger : ILogger
  {
    private static ILogger instance = null;
    private StreamWriter logStreamWriter;
    private bool exit = false;
    private Thread logConsumerThread;
    private BlockingCollection<String> logQueue = new BlockingCollection<string>(new ConcurrentQueue<string>());

    public static ILogger Instance
    {
      get
      {
        if (instance == null)
          instance = new Logger();

        return instance;
      }
      set
      {
        instance = value;
      }
    }


    public Logger() { }

    ~Logger()
    {
      Stop();
    }

    public void Stop()
    {
      // From here on log discards new lines, and the loop below spins until the consumer has taken
      // every queued line or is no longer running.
      logQueue.CompleteAdding();

      while (logQueue.Count != 0 && logConsumerThread != null && logConsumerThread.IsAlive) ;
      // Set only after the queue is empty or no consumer is running, so no accepted line is lost before the consumer stops.
      exit = true;
    }

    public bool Start(String logFilePath, LogSeverity severity)
    {
      bool ret = false;
      LogSeverity = severity;
      try
      {
        // Initialize log file
        logStreamWriter = File.AppendText(logFilePath);
        logStreamWriter.WriteLine("");
        logStreamWriter.WriteLine("##########################################");
        logStreamWriter.WriteLine("|TIME|   |LEVEL| |COMPONENT| \t|MESSAGE|");
        logStreamWriter.Flush();

        // A later Start that finds the consumer alive only replaces LogSeverity and, here, the
        // writer.
        if (logConsumerThread == null)
        {
          logConsumerThread = new System.Threading.Thread(logConsumerThreadFunction);
          logConsumerThread.Start();
        }
        else if (!logConsumerThread.IsAlive)
        {
          logConsumerThread.Start();
        }
        ret = true;
      }
      catch (Exception e)
      {
        // This goes through the queue, so it appears only if ERROR passes the severity filter and
        // the consumer runs.
        Error("LOGGER", "Log file error: " + e);
      }

      return ret;
    }

    public bool Start(LogSeverity severity)
    {
      bool ret = false;

      LogSeverity = severity;
      try
      {
        if (logConsumerThread == null)
        {
          logConsumerThread = new System.Threading.Thread(logConsumerThreadFunction);
          logConsumerThread.Start();
        }
        else if (!logConsumerThread.IsAlive)
        {
          logConsumerThread.Start();
        }
        ret = true;
      }
      catch (Exception e)
      {
        Error("LOGGER", "Log file error: " + e);
      }

      return ret;
    }
    public void Debug(String tag, String msg)
    {
      log(" <" + tag + ">  " + msg, LogSeverity.DEBUG);
    }

    public void Error(String tag, String msg)
    {
      log(" <" + tag + ">  " + msg, LogSeverity.ERROR);
    }

    public void Warn(String tag, String msg)
    {
      log(" <" + tag + ">  " + msg, LogSeverity.WARN);
    }

    public void Info(String tag, String msg)
    {
      log(" <" + tag + ">  " + msg, LogSeverity.INFO);
    }

    private void log(String msg, LogSeverity sev)
    {
      String log = "";
      DateTime curr = DateTime.Now;

      // Indents continuation lines so a multi-line message stays under its header.
      msg = msg.Replace("\n", "\n   ");
      // A line is time, milliseconds, level and then the " <tag>  msg" text from the public
      // methods; Info("CAN", "up") gives something like "12:00:05:042 <INFO> <CAN>  up".
      switch (sev)
      {
        case LogSeverity.DEBUG:
          log = curr.ToLongTimeString() + ":" + (curr.Millisecond).ToString("000") + " <DEBUG>" + msg;
          break;
        case LogSeverity.ERROR:
          log = curr.ToLongTimeString() + ":" + (curr.Millisecond).ToString("000") + " <ERROR>" + msg;
          break;
        case LogSeverity.INFO:
          log = curr.ToLongTimeString() + ":" + (curr.Millisecond).ToString("000") + " <INFO>" + msg;
          break;
        case LogSeverity.WARN:
          log = curr.ToLongTimeString() + ":" + (curr.Millisecond).ToString("000") + " <WARN>" + msg;
          break;
        default:
          log = curr.ToLongTimeString() + ":" + (curr.Millisecond).ToString("000") + " <UNKNOWN_SEVERITY>" + msg;
          break;
      }

      // Filtering follows the LogSeverity enum order: lines below the configured level, or
      // arriving after Stop, are formatted but dropped.
      if (LogSeverity <= sev && !logQueue.IsAddingCompleted)
      {
        logQueue.Add(log);
      }
    }
    private void logConsumerThreadFunction()
    {
      while (!exit)
      {
        try
        {
          // Take blocks until a line arrives; once the queue is completed and empty it throws, and
          // the empty catch swallows that until exit is set.
          String log = logQueue.Take();
          Console.WriteLine(log);
          if (logStreamWriter != null)
          {
            logStreamWriter.WriteLine(log);
            logStreamWriter.Flush();
          }
        }
        catch (Exception) { }
      }

      if (logStreamWriter != null)
      {
        try
        {
          logStreamWriter.Flush();
          logStreamWriter.Close();
          logStreamWriter.Dispose();
        }
        catch (Exception) { }
      }
    }

    public LogSeverity LogSeverity { get; set; } = LogSeverity.INFO;
  }




}
