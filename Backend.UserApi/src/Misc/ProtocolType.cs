/*
 * Fixed set of VPN protocol values, each pairing a protocol name with a network type. Parse looks
 * a string up among them. The private constructor means the listed instances are the only ones.
 */
using System;
using System.Linq;

namespace Backend.UserApi.Misc;

public class ProtocolType
{
    private ProtocolType(string vpnType, string networkType)
    {
        Type = vpnType;
        NetworkType = networkType;
    }

    public static readonly ProtocolType HydraTcp = new("hydra-tcp", "hydra-tcp");
    public static readonly ProtocolType Hydra = new("hydra", "hydra");
    /// <summary>
    /// OpenVpn and OpenVpnUdp share network type "udp", so Parse("udp") returns OpenVpn, the
    /// earlier entry.
    /// </summary>
    public static readonly ProtocolType OpenVpn = new("openvpn", "udp");
    public static readonly ProtocolType OpenVpnTcp = new("openvpn-tcp", "tcp");
    public static readonly ProtocolType OpenVpnUdp = new("openvpn-udp", "udp");
    public static readonly ProtocolType IPsec = new("ipsec-eap-mschapv2", "ipsec-eap-mschapv2");
    public static readonly ProtocolType Wireguard = new("wireguard", "wireguard");
    /// <summary>
    /// Order matters, because Parse returns the first match in this array.
    /// </summary>
    public static readonly ProtocolType[] Choices =
    [
        HydraTcp,
        Hydra,
        OpenVpn,
        OpenVpnTcp,
        OpenVpnUdp,
        IPsec,
        Wireguard
    ];

    public string Type { get; }
    public string NetworkType { get; }

    /// <summary>
    /// Network types are matched first across all choices, then names, both ignoring case. For
    /// example, "TCP" gives OpenVpnTcp, "openvpn-udp" gives OpenVpnUdp, and an unknown string gives
    /// null.
    /// </summary>
    public static ProtocolType Parse(string type)
    {
        return Choices.FirstOrDefault(x => x.NetworkType.Equals(type, StringComparison.OrdinalIgnoreCase)) ??
               Choices.FirstOrDefault(x => x.Type.Equals(type, StringComparison.OrdinalIgnoreCase));
    }

    public override string ToString() => Type;
}
