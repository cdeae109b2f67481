/*
 * Proxy modes, with None = 0 as the enum's default value.
 */
using System.Security.Cryptography;

using SellaLor.Auth;
using SellaLor.Model;
using SellaLor.Utils;

namespace SellaLor
{
    public enum ProxyType
    {
        None = 0,
        Auto,
        Manual,
        System,
        Socks,
    }
}
