/*
 * Declares callback delegates that take no arguments or two, three or four generic arguments, plus
 * an internal enum that numbers the kinds of response dispatch.
 */
using UnityEngine;

namespace MNF
{
    // return handler
    public delegate void Action();
    public delegate void Action<T1,T2>(T1 arg1,T2 arg2);
    public delegate void Action<T1,T2,T3>(T1 arg1,T2 arg2,T3 arg3);
    public delegate void Action<T1,T2,T3,T4>(T1 arg1,T2 arg2,T3 arg3,T4 arg4);

    // response dispatch type
    internal enum DISPATCH_TYPE
    {
        DISPATCH_NONE            = 0,
        DISPATCH_NETWORK_INTERNAL= 1,
        DISPATCH_UDP             = 2,
        DISPATCH_DB              = 3,
        DISPATCH_SEND            = 4,
    }
}
