/*
 * Wraps one log4net ILog, fetched once per type in the constructor, and forwards each call to it
 * unchanged, so classes keep a static JCsLogger and log through the level methods below.
 */
using System;
using log4net;

/// <summary>
/// The game's logger: forwards to the log4net logger named after the class.
/// </summary>
public class JCsLogger
{
	private readonly ILog log;

	public JCsLogger(Type type)
	{
		// log4net names the logger after the type's full name, so configuration can set levels per
		// class or namespace.
		log = LogManager.GetLogger(type);
	}

	public bool IsDebugEnabled
	{
		get { return log.IsDebugEnabled; }
	}

	public void Debug(object message)
	{
		log.Debug(message);
	}

	public void Debug(object message, Exception exception)
	{
		log.Debug(message, exception);
	}

	/// <summary>
	/// log4net formats the message only when the level is enabled, so disabled format calls cost
	/// little.
	/// </summary>
	public void DebugFormat(string format, params object[] args)
	{
		log.DebugFormat(format, args);
	}

	public void Info(object message)
	{
		log.Info(message);
	}

	public void InfoFormat(string format, params object[] args)
	{
		log.InfoFormat(format, args);
	}

	public void Warn(object message)
	{
		log.Warn(message);
	}

	public void WarnFormat(string format, params object[] args)
	{
		log.WarnFormat(format, args);
	}

	public void Error(object message)
	{
		log.Error(message);
	}

	public void Error(object message, Exception exception)
	{
		log.Error(message, exception);
	}

	public void ErrorFormat(string format, params object[] args)
	{
		log.ErrorFormat(format, args);
	}

	public void Fatal(object message)
	{
		log.Fatal(message);
	}

	public void Fatal(object message, Exception exception)
	{
		log.Fatal(message, exception);
	}

	public void FatalFormat(string format, params object[] args)
	{
		log.FatalFormat(format, args);
	}
}
