/*
 * Declares two public classes, StateObject and WindowsNetwork, without members.
 */
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
namespace Catch_A_Cold
{
    public class StateObject
    {
    }
    public class WindowsNetwork
    {
    }
}
