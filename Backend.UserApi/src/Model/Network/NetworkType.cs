/*
 * Network kinds, where All sits beside Wifi, WWan and Lan.
 */
namespace Backend.UserApi.Model.Network;

public enum NetworkType
{
    Wifi,
    WWan,
    Lan,
    All,
}
