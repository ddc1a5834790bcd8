using System;

namespace GARLAVEX.Platform
{
	/// <summary>
	/// This class VSFException is the exception class for the VSF 
  /// components, containing information about the VSFLayer
  /// that caused the exception. 
	/// </summary>
	public class VSFException: ApplicationException
	{
		/// <summary>
		/// The layer that raised the error, set once at construction.
		/// </summary>
		private VSFLayer _layer;

    /// <summary>
    /// Readonly VSFLayer indicating the source of the exception
    /// </summary>
    public VSFLayer Layer
    {
      get { return _layer; }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="layer">VSFLayer of source</param>
    /// <param name="message">message string</param>
    /// <param name="args">message string args</param>
		public VSFException(VSFLayer layer, string message, params object[] args)
			: base(String.Format(message, args))
		{
			// The message is a format string even when args is empty, so a literal brace in it
			// makes String.Format throw.
			_layer = layer;
		}

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="layer">VSFLayer of exception source</param>
    /// <param name="inner">inner exception</param>
    /// <param name="message">message string</param>
    /// <param name="args">message string args</param>
		public VSFException(VSFLayer layer, Exception inner, string message, params object[] args)
			: base(String.Format(message, args), inner)
		{
			_layer = layer;
		}
  }

	/// <summary>
	/// This class VSFApplicationException inherits from VSFException.
	/// It is the exception class for the VSF application
  /// components, raised for the Vertical layer. 
	/// </summary>
	public class VSFApplicationException: VSFException
	{
    /// <summary>
    /// Always tagged with the Vertical layer. The message goes through String.Format with no args,
    /// so braces must be doubled.
    /// </summary>
    public VSFApplicationException(string message)
      : base(VSFLayer.Vertical, message)
    {}

    public VSFApplicationException(string message, Exception inner)
      : base(VSFLayer.Vertical, inner, message)
    {}
  }
}
