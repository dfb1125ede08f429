/*
 * Registers or unregisters a listener for a named subscription type through a console object taken
 * from the proxy instance for "PSUAConsole.dat". Each call fetches the object again. When it can't
 * be obtained, the method returns false without logging; a failed call is logged before false is
 * returned.
 */
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using System;

namespace BridaRex.Utils
{
	public class SubscriptorUtils
	{
		public static bool registerSuscription(string suscriptionType, INDKListener listener)
		{
			NDKProxy pNDKProxy = NDKProxy.getInstance("PSUAConsole.dat");
			bool suscriptionOk = false;

			ICCGUIConsole ptrConsoleUtils = pNDKProxy.getObject("PSCCGUIUtils.Console") as ICCGUIConsole;
			if (null != ptrConsoleUtils)
			{
				// Success comes from passing CallMethod's result to COMUtils.SUCCEEDED, not from a
				// return value of RegisterSuscription.
				suscriptionOk = COMUtils.SUCCEEDED(COMUtils.CallMethod(() => 
				{
					ptrConsoleUtils.RegisterSuscription(suscriptionType, listener);
				}, false));

				if (!suscriptionOk)
				{
					Logger.GetLogger().TraceMessage("LICENSE_MODEL_AREA", Logger.LogLevel.Error, "Error registering suscriptor");
				}
			}

			return suscriptionOk;
		}

		public static bool unRegisterSuscription(string suscriptionType, INDKListener listener)
		{
			bool suscriptionOk = false;

			NDKProxy pNDKProxy = NDKProxy.getInstance("PSUAConsole.dat");
			ICCGUIConsole ptrConsoleUtils = pNDKProxy.getObject("PSCCGUIUtils.Console") as ICCGUIConsole;

			if (null != ptrConsoleUtils)
			{
				suscriptionOk = COMUtils.SUCCEEDED(COMUtils.CallMethod(() =>
				{
					ptrConsoleUtils.UnregisterSuscription(suscriptionType, listener);
				}, false));

				if (!suscriptionOk)
				{
					Logger.GetLogger().TraceMessage("LICENSE_MODEL_AREA", Logger.LogLevel.Error, "Error unregistering suscriptor");
				}
			}

			return suscriptionOk;
		}
	}
}
