/*
 * Finds the city of the VPN server the client is connected to, decides when to raise traffic-quota
 * notifications, and fetches the remaining-traffic figures from a REST endpoint.
 * GetCurrentServerCountryName caches its answer in vpnConnectedCountry and loads
 * cachedCountriesList once if it is missing. CheckIfNecesarySendNotification takes a
 * GetRemainingTrafficResponse, the same type GetTrafficByRestAPI builds. It limits each notice to
 * once per calendar day using boolean flags plus timestamps, both also persisted through CfgStore.
 * When no client is registered to show a notice, it queues an unstarted task in
 * listNotifPendingTask under pendingTaskLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using NdkCoreApiLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using PSUAConsole.Common;
using BridaRex.Utils;
using ConsoleCommonWpfLib.Utils.Alerts;
using UnifiedSDK.Core.Model;
using UnifiedSDK.Core.Model.Enums;
using UnifiedSDK.Core.NDK;
using UnifiedSDK.Core.RPC;
using UnifiedSDK.Core.RPC.Vpn;
using UnifiedSDK.Core.SDK;
using UnifiedSDK.Core.Services;
using IVPNManager = PSCCGUIUtilsLib.IVPNManager;

namespace VELROBEX
{
	public partial class VPNManager : IVPNManager, IUAService
	{
		/// <summary>
		/// Returns an NDK string map holding the connected city under
		/// CONNECTED_COUNTRY_LOCATION_NAME. It returns null when the VPN is off, login fails,
		/// server info is unavailable, or no location matches. The optional jsonHydra is a routes
		/// JSON used to split the server name into country and city; without it the city comes from
		/// the cached location list.
		/// </summary>
		private object GetCurrentServerCountryName(string jsonHydra = null)
		{
			if (VPNActivated == false)
			{
				return null;
			}

			// A non-null cached map is returned without any SDK call, so the lookup runs only
			// until a map has been stored.
			if (vpnConnectedCountry != null)
			{
				return vpnConnectedCountry;
			}

			// Login must happen before any SDK call; isLoggedIn is read afterwards to decide
			// whether to continue.
			DoLoginIsNeccessary();
			if (isLoggedIn == false)
			{
				return null;
			}

			// Blocks the calling thread on the async SDK call so this method can stay synchronous.
			GetConnectedServerInfoResponse serverInfoResponse = Task.Run(async () => await UnifiedSdkObject.GetConnectedServerInfoAsync(GetSafeToken())).GetAwaiter().GetResult();
			if (serverInfoResponse == null || serverInfoResponse.Result != ResponseResult.Success)
			{
				return null;
			}

			Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG, "GetCurrentServerCountryName() : Connected Server IPV4: {0}", serverInfoResponse.IPv4);

			// The country list is loaded lazily here. This Wait sits outside the try below, so a
			// cancelled token surfaces as OperationCanceledException to the caller.
			if (cachedCountriesList == null)
			{
				Task.Run(async () => await GetCountriesAsync(GetSafeToken(), null)).Wait(GetSafeToken());
			}

			try
			{
				if (cachedCountriesList != null && cachedCountriesList.Locations != null)
				{
					// There are two strategies: parse the caller's routes JSON, or pick from the
					// locations of the server's reported country.
					if (jsonHydra != null)
					{
						// The routes object splits the server name into country and city. The
						// country only confirms the location exists in the list; the city is what
						// gets stored.
						VPNHydraServerLocationObject hydraServerLocationObj = JsonConvert.DeserializeObject<VPNHydraServerLocationObject>(jsonHydra);
						hydraServerLocationObj.getCountryAndCityFromServerName(serverInfoResponse.Name, out string country, out string city);
						Location location = cachedCountriesList.Locations.FirstOrDefault(loc => loc.CountryCode == country);
						if (location != null)
						{
							// A new NDK map is created on each successful match. If creation
							// fails, null is both cached and returned, so the next call tries
							// again.
							vpnConnectedCountry = (NDKProxy.getInstance().getObject("Ndk.StringMap") as INDKStringMap);
							if (vpnConnectedCountry != null)
							{
								COMUtils.CallMethod(() => vpnConnectedCountry.SetElement(Constants.CONNECTED_COUNTRY_LOCATION_NAME, city));
							}

							return vpnConnectedCountry;
						}
					}
					else
					{
						// Filters the cached locations by the country code the server info
						// reports. An empty result skips both the single-city shortcut and the
						// loop.
						List<Location> locationsInCountry = cachedCountriesList.Locations.Where(l => l.CountryCode == serverInfoResponse.Country).ToList();
						if (locationsInCountry != null)
						{
							// With exactly one location in the country, its city is unambiguous
							// and no further network call is needed.
							if (locationsInCountry.Count == 1)
							{
								vpnConnectedCountry = (NDKProxy.getInstance().getObject("Ndk.StringMap") as INDKStringMap);
								if (vpnConnectedCountry != null)
								{
									COMUtils.CallMethod(() => vpnConnectedCountry.SetElement(Constants.CONNECTED_COUNTRY_LOCATION_NAME, locationsInCountry[0].City));
								}

								return vpnConnectedCountry;
							}

							// With several locations, Wireguard credentials are requested per
							// location to obtain a routes JSON, which is resolved as in the
							// jsonHydra branch. The first location yielding a match wins, and each
							// iteration is a blocking network call.
							foreach (Location location in locationsInCountry)
							{
								// VpnNode is null when no custom location shares this LocationId.
								GetCredentialsRequest requestCred = new GetCredentialsRequest
								{
									AccessToken = sdkAccessToken,
									VpnNode = cachedCountriesList.VpnCustomLocations.FirstOrDefault(loc => loc.LocationId == location.LocationId),
									WithCertificate = true,
									Protocol = Protocol.Wireguard
								};

								Task<GetCredentialsResponse> task = Task.Run(async () => await UnifiedSdkObject.GetCredentialsAsync(requestCred));
								// Wait throws on cancellation or on a faulted task. The catch
								// below logs that and the method returns null.
								task.Wait(GetSafeToken());
								if (task.IsCompleted == true)
								{
									GetCredentialsResponse response = task.Result;
									if (response != null && response.Result == ResponseResult.Success)
									{
										VPNHydraServerLocationObject hydraServerLocationObj = JsonConvert.DeserializeObject<VPNHydraServerLocationObject>(response.Credentials.HydraRoutesJson);
										hydraServerLocationObj.getCountryAndCityFromServerName(serverInfoResponse.Name, out string country, out string city);
										Location loc = cachedCountriesList.Locations.FirstOrDefault(item => item.CountryCode == country);
										if (loc != null)
										{
											vpnConnectedCountry = (NDKProxy.getInstance().getObject("Ndk.StringMap") as INDKStringMap);
											if (vpnConnectedCountry != null)
											{
												COMUtils.CallMethod(() => vpnConnectedCountry.SetElement(Constants.CONNECTED_COUNTRY_LOCATION_NAME, city));
											}

											return vpnConnectedCountry;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure during matching ends in the null return below.
				Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_ERROR, "GetCurrentServerCountryName() Exception getting country name. Exception info {0}", ex.ToString());
			}

			return null;
		}

		/// <summary>
		/// Being async void, callers cannot await or observe its completion. Unlimited plans are
		/// ignored. Zero remaining traffic deactivates the VPN and leads to the limit-exceeded
		/// notice. Remaining traffic at or below the configured share of the limit leads to the
		/// percent notice. Otherwise the percent flag is reset.
		/// </summary>
		private async void CheckIfNecesarySendNotification(GetRemainingTrafficResponse trafInfo)
		{
			Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_VERBOSE, "CheckIfNecesarySendNotification() Enter");
			if (trafInfo.IsUnlimited == false)
			{
				int countClientRegistered = 0;
				// The count stays 0 if the session manager is unavailable, which routes every
				// notice into the pending-task path.
				IUASessionManager sessionMgr = ndk.getObject("UA.SessionManager") as IUASessionManager;
				if (sessionMgr != null)
				{
					COMUtils.CallMethod(
						() => sessionMgr.GetRegisteredClientsCount(ref countClientRegistered)
					);
				}

				//Check if it is necesary to send system notification by traffic consumed
				uint trafficConsumed = GetTrafficPercentForNotify();
				// Example: a notify percent of 80 gives (100-80)/100 = 0.2, so with TrafficLimit
				// 1000 the percent notice fires once remaining traffic is 200 or less. The clamp
				// keeps the factor between 0 and 1.
				double trafficDecimal = (100 - Math.Min(100, GetTrafficPercentForNotify())) / 100d;

				// Once traffic is available again after a limit hit, clear the "limit exceeded"
				// flag and its persisted setting so later notices can fire.
				if (trafInfo.TrafficRemaining != 0 && blaunchedNotifLimitExceedTrafficConsumedTime == true)
				{
					blaunchedNotifLimitExceedTrafficConsumedTime = false;
					CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_NOTIFY_LIMIT_TRAFFIC_EXCEDED, false);
				}

				// Quota exhausted: this branch takes precedence over the percent check below.
				if (trafInfo.TrafficRemaining == 0)
				{
					Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
							"CheckIfNecesarySendNotification() traffic limit exceeded");

					Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
							"CheckIfNecesarySendNotification() last launchedNotifLimitExceedTrafficConsumedTime <{0}>", launchedNotifLimitExceedTrafficConsumedTime.ToString());

					Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
							"CheckIfNecesarySendNotification() DateTime now <{0}>", DateTime.Now.ToString());

					// The VPN is torn down when the quota runs out; SourceName tags who requested
					// the deactivation.
					if(VPNActivated == true)
					{
						INDKStringMap mapOptions = ndk.getObject("Ndk.StringMap") as INDKStringMap;
						if (mapOptions != null)
						{
							COMUtils.CallMethod(() => mapOptions.SetElement("SourceName", "PSUAService"));
						}

						await DeactivateAsync(GetSafeToken(), null, mapOptions, true);
					}

					// Once-per-day gate: the last limit notice must be dated before today, and the
					// limit flag must be clear.
					if (launchedNotifLimitExceedTrafficConsumedTime.Date < DateTime.Now.Date && blaunchedNotifLimitExceedTrafficConsumedTime == false)
					{
						// Marking the percent notice as sent today keeps it from firing later the
						// same day after the limit notice.
						if(blaunchedNotifRemainingPercentTrafficConsumedTime == false)
                        {
							blaunchedNotifRemainingPercentTrafficConsumedTime = true;
							launchedNotifRemainingPercentTrafficConsumedTime = DateTime.Now;
							CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_LAUNCHED_NOTIFY_REMAIN_TRFIC_USED_UNIX_TIME,
								Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifRemainingPercentTrafficConsumedTime)));
							CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_PERCENT_NOTIFY_LAUNCHED_TODAY, true);
						}

						// Name/value pairs handed to LaunchNotification along with the
						// notification id.
						List<Tuple<string, object>> replaceObjects = new List<Tuple<string, object>>();
						replaceObjects.Add(Tuple.Create<string, object>("TrafficLimit", trafInfo.TrafficLimit));
						replaceObjects.Add(Tuple.Create<string, object>("TrafficRemaining", trafInfo.TrafficRemaining));
						replaceObjects.Add(Tuple.Create<string, object>("TrafficUsed", trafInfo.TrafficUsed));

						if (countClientRegistered > 0)
						{
							Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
								"CheckIfNecesarySendNotification() launch traffic limit exceeded notification");
							// Flags and persisted time change only when LaunchNotification reports
							// success, so a failed launch is retried on the next check.
							if (LaunchNotification(ProductNotificationsDefs.PRODUCT_NOTIFICATION_VPN_TRAFFIC, replaceObjects) == true)
							{
								blaunchedNotifLimitExceedTrafficConsumedTime = true;
								launchedNotifLimitExceedTrafficConsumedTime = DateTime.Now;
								CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_LAUNCHED_NOTIFY_LIMIT_TRAFFIC_EXCEDED_UNIX_TIME, 
									Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifLimitExceedTrafficConsumedTime)));
								CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_NOTIFY_LIMIT_TRAFFIC_EXCEDED, true);
							}
						}
						else
						{
							Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
								"CheckIfNecesarySendNotification() No client registered for notify. Add traffic notif pending task");
							// The task is created but not started; it runs only when code draining
							// listNotifPendingTask starts it. The lock serialises access to that
							// list.
							lock (pendingTaskLock)
							{
								try
								{
									// The gate is re-checked when the task runs, because a notice
									// may have been launched in between. replaceObjects is passed
									// as the task state.
									Task taskNotif = new Task((obj) =>
										{
											if (launchedNotifLimitExceedTrafficConsumedTime.Date < DateTime.Now.Date && blaunchedNotifLimitExceedTrafficConsumedTime == false)
											{
												Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
													"CheckIfNecesarySendNotification() launch traffic limit exceeded notification");
												if (LaunchNotification(ProductNotificationsDefs.PRODUCT_NOTIFICATION_VPN_TRAFFIC, obj as List<Tuple<string, object>>) == true)
												{
													blaunchedNotifLimitExceedTrafficConsumedTime = true;
													CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_LAUNCHED_NOTIFY_LIMIT_TRAFFIC_EXCEDED_UNIX_TIME,
														Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifLimitExceedTrafficConsumedTime)));
													CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_NOTIFY_LIMIT_TRAFFIC_EXCEDED, true);
													launchedNotifLimitExceedTrafficConsumedTime = DateTime.Now;
												}
											}
										}, replaceObjects);
									// Each check without registered clients appends another task;
									// the re-check inside each task keeps duplicates from all
									// notifying.
									listNotifPendingTask.Add(taskNotif);
								}
								catch
								{
								}
							}
						}
					}
					else
					{
						Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
								"CheckIfNecesarySendNotification() traffic limit exceeded notification already launched");
					}
				}
				else if (trafInfo.TrafficLimit * trafficDecimal >= trafInfo.TrafficRemaining)
				{
					// Reached when remaining traffic is nonzero but at or below TrafficLimit ×
					// trafficDecimal.
					Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG, "CheckIfNecesarySendNotification() last launchedNotifRemainingPercentTrafficConsumedTime <{0}>",
							launchedNotifRemainingPercentTrafficConsumedTime.ToString());
					Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
							"CheckIfNecesarySendNotification() DateTime now <{0}>", DateTime.Now.ToString());

					// The percent notice is also suppressed while the limit-exceeded flag is set.
					if (launchedNotifRemainingPercentTrafficConsumedTime.Date < DateTime.Now.Date && blaunchedNotifLimitExceedTrafficConsumedTime == false)
					{
						Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
							"CheckIfNecesarySendNotification() traffic used exceeded percentage defined");

						List<Tuple<string, object>> replaceObjects = new List<Tuple<string, object>>();
						// TrafficPercent is the configured notify threshold, not the share
						// actually used.
						replaceObjects.Add(Tuple.Create<string, object>("TrafficPercent", trafficConsumed));
						replaceObjects.Add(Tuple.Create<string, object>("TrafficLimit", trafInfo.TrafficLimit));
						replaceObjects.Add(Tuple.Create<string, object>("TrafficRemaining", trafInfo.TrafficRemaining));
						replaceObjects.Add(Tuple.Create<string, object>("TrafficUsed", trafInfo.TrafficUsed));

						if (countClientRegistered > 0)
						{
							Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
								"CheckIfNecesarySendNotification(): launch  traffic used exceeded percentage defined notification");
							
							// On success the percent flag, timestamp and today-marker are stored,
							// blocking a repeat until the date changes.
							if (LaunchNotification(ProductNotificationsDefs.PRODUCT_NOTIFICATION_VPN_TRAFFIC, replaceObjects) == true)
							{
								blaunchedNotifRemainingPercentTrafficConsumedTime = true;
								launchedNotifRemainingPercentTrafficConsumedTime = DateTime.Now;
								CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_LAUNCHED_NOTIFY_REMAIN_TRFIC_USED_UNIX_TIME, 
									Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifRemainingPercentTrafficConsumedTime)));
								CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_PERCENT_NOTIFY_LAUNCHED_TODAY, true);
							}
						}
						else
						{
							Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
								"CheckIfNecesarySendNotification() No client registered for notify. Add traffic notif pending task");
							lock (pendingTaskLock)
							{
								try
								{
									// Deferred copy of the percent notice, guarded by the same
									// date and flag test at run time.
									Task taskNotif = new Task((obj) =>
									{
										if (launchedNotifRemainingPercentTrafficConsumedTime.Date < DateTime.Now.Date && blaunchedNotifLimitExceedTrafficConsumedTime == false)
										{
											Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG,
												"CheckIfNecesarySendNotification(): launch  traffic used exceeded percentage defined notification");
											if (LaunchNotification(ProductNotificationsDefs.PRODUCT_NOTIFICATION_VPN_TRAFFIC, obj as List<Tuple<string, object>>) == true)
											{
												blaunchedNotifRemainingPercentTrafficConsumedTime = true;
												launchedNotifRemainingPercentTrafficConsumedTime = DateTime.Now;
												CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_LAUNCHED_NOTIFY_REMAIN_TRFIC_USED_UNIX_TIME,
													Convert.ToInt64(TimeUtils.DateTimeToUnixTimestamp(launchedNotifRemainingPercentTrafficConsumedTime)));
												CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_PERCENT_NOTIFY_LAUNCHED_TODAY, true);
											}
										}
									}, replaceObjects);
									listNotifPendingTask.Add(taskNotif);
								}
								catch
								{
								}
							}
						}
					}
				}
				else if (blaunchedNotifRemainingPercentTrafficConsumedTime == true)
				{
					// Once remaining traffic is back above the threshold, the percent flag and its
					// persisted marker are cleared. The date gate still allows at most one notice
					// per day.
					blaunchedNotifRemainingPercentTrafficConsumedTime = false;
					CfgStore.setValue(ConsoleConfigIds.CONFIG_IDS.CONFIG_TRAFFIC_PERCENT_NOTIFY_LAUNCHED_TODAY, false);
				}
			}
		}

		/// <summary>
		/// Fetches remaining traffic with an HTTP GET and maps the outcome to a ResponseResult. It
		/// returns null on cancellation and on failures it cannot classify. If clientHTTPTraffic is
		/// null, no request is made and the new response object is returned as is.
		/// </summary>
		private async Task<GetRemainingTrafficResponse> GetTrafficByRestAPI(string accessToken)
		{
			GetRemainingTrafficResponse resp = new GetRemainingTrafficResponse();

			// Builds a cache-busting number from the first eight bytes of a new GUID, masked so it
			// is non-negative.
			ulong nocache = (ulong)(BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0) & long.MaxValue);
			// The endpoint comes from configuration, with a built-in fallback; the access token
			// travels as a query parameter.
			string requestString = string.Format("{0}?nocache={1}&access_token={2}", CfgStore.getValue(ConsoleConfigIds.CONFIG_IDS.VPN_TRAFFIC_REST_URL, null) ?? "https://api.pango-cloud.com/user/remainingTraffic", nocache, accessToken);

			if (clientHTTPTraffic != null)
			{
				try
				{
					using (var response = await clientHTTPTraffic.GetAsync(requestString, GetSafeToken()))
					{
						ResponseResult respResult = ResponseResult.Unhandled;

						if (response.IsSuccessStatusCode)
						{
							JObject respJson = JObject.Parse(await response.Content.ReadAsStringAsync());
							// The result string is matched to the enum case-insensitively.
							Enum.TryParse((string)respJson["result"], true, out respResult);
							resp.Result = respResult;
							if (resp.Result == ResponseResult.Success)
							{
								// Explicit casts throw if a field is missing or null; the general
								// catch then logs it and returns null.
								resp.TrafficLimit = (long)respJson["traffic_limit"];
								resp.TrafficRemaining = (long)respJson["traffic_remaining"];
								resp.TrafficStart = (long)respJson["traffic_start"];
								resp.TrafficUsed = (long)respJson["traffic_used"];
							}
							// IsUnlimited is set from the parsed result even when Result is not
							// Success.
							resp.IsUnlimited = (respResult == ResponseResult.TrafficUnlimited);
							Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_DEBUG, "GetTrafficByRestAPI() Success in obtaining traffic information");
						}
						else
						{
							// Only these two statuses are mapped. Any other status leaves Result
							// unchanged for the switch below to judge.
							switch (response.StatusCode)
							{
								case HttpStatusCode.Unauthorized:
									resp.Result = ResponseResult.Timeout;
									Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_WARNING, "GetTrafficByRestAPI() Not authorized to get traffic information");
									break;
								case HttpStatusCode.InternalServerError:
									resp.Result = ResponseResult.ServersFailed;
									Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_WARNING, "GetTrafficByRestAPI() Internal server error");
									break;
							}
						}

						// Only the listed results pass. Any other result throws here, and the
						// general catch turns that into a null return.
						switch (resp.Result)
						{
							case ResponseResult.Success:
							case ResponseResult.TrafficUnlimited:
							case ResponseResult.Timeout:
							case ResponseResult.ServersFailed:
								break;

							default:
                                throw new Exception(string.Format("Unhandleable REST API error. HttpStatusCode: {0}, Result: {1}", response.StatusCode, respResult.ToString()));
						}
					}
				}
				catch (TaskCanceledException ex)
				{
					// A TaskCanceledException whose token was not cancelled comes from the HTTP
					// client's own timeout and becomes RequestTimedout. A real cancellation
					// returns null.
					if (ex.CancellationToken.IsCancellationRequested == false)
					{
						Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_ERROR, "GetTrafficByRestAPI() The server does not respond in a timely manner. Exception {0}", ex.ToString());
						resp.Result = ResponseResult.RequestTimedout;
					}
					else
					{
						Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_ERROR, "GetTrafficByRestAPI() Operation cancelled.");
						resp = null;
					}
				}
				catch (HttpRequestException ex)
				{
					Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_ERROR, "GetTrafficByRestAPI() Error communication with server. Exception: {0}", ex);
					// Walks the inner-exception chain and stops at the first SocketException or
					// WebException. Listed codes or statuses map to CouldNotConnectToServer;
					// anything else gives null. If neither type appears, resp keeps whatever
					// Result it already had.
					for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
					{
						SocketException socketException = inner as SocketException;
						if (socketException != null)
						{
							switch (socketException.ErrorCode)
							{
								case 10051:
								case 10060:
								case 11001:
									resp.Result = ResponseResult.CouldNotConnectToServer;
									Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_ERROR, "GetTrafficByRestAPI() Server unreachable. SocketException ocurred.");
									break;
								default:
									resp = null;
									break;
							}
							break;
						}

						WebException webException = inner as WebException;
						if (webException != null)
						{
							switch (webException.Status)
							{
								case WebExceptionStatus.NameResolutionFailure:
								case WebExceptionStatus.ConnectFailure:
									resp.Result = ResponseResult.CouldNotConnectToServer;
									Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_ERROR, "GetTrafficByRestAPI() Server unreachable. WebException ocurred.");
									break;
								default:
									resp = null;
									break;
							}
							break;
						}
					}
				}
				catch (Exception ex)
				{
					Logger.GetLogger().TraceMessage("VPN_CLIENT_AREA", Logger.LogLevel.LOG_ERROR, "GetTrafficByRestAPI() Error getting traffic info. Exception {0}", ex.ToString());
					resp = null;
				}
			}

			// Message mirrors the result's enum name so callers get a readable status.
			if (resp != null)
			{
				resp.Message = resp.Result.ToString();
			}

			return resp;
		}
	}
}
