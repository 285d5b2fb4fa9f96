/*
 * Implements the logger interface with every tracking and reporting method left empty, so any call
 * has no effect. Each method is virtual, so a subclass can override just the calls it needs and
 * inherit no-ops for the rest.
 */
using VELTEVEX.Connect.Mobile.Service;
using System;

namespace VELTEVEX.PelvoTia.Mobile.Service
{
    public class ApplicationLogger : ILogger
    {
        public virtual void TrackPage(string page, string id = null) { }

        public virtual void Track(string trackIdentifier) { }

        public virtual void Track(string trackIdentifier, string key, string value) { }

        public virtual void Report(Exception exception = null,
            Severity warningLevel = Severity.Error) { }

        public virtual void Report(Exception exception, string message,
            Severity warningLevel = Severity.Error) { }

        public virtual void Report(Exception exception, string key, string value,
            Severity warningLevel = Severity.Error) { }

        public virtual void Report(string message) { }
    }
}
