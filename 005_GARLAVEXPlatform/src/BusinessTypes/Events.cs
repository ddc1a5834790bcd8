/*
 * Declares the handler signature for object change notifications, taking a sender and event
 * arguments.
 */
using System;

using GARLAVEX.Platform.Framework;

namespace GARLAVEX.Platform.BusinessTypes
{
	public delegate void ObjectChangeEventHandler(object sender, EventArgs e);
}
