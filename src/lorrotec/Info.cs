/*
 * Compile-time constants naming the web service gateway host, the build target and a version
 * label.
 */
using System;
using lorrotec;

namespace lorrotec
{
    public static class Info
    {
        public const string WSGateway = "ws.gateway.example";
    
        public const string Target = "ZENRALIA_VOT";
        public const string Version = "EVTEBEX 1.2.8";
    }
}
