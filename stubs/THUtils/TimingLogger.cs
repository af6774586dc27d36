// Stand-in for THUtils.TimingLogger (the studio's library is not here): stopwatch marks logged together.
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace THUtils
{
    public class TimingLogger
    {
        readonly string _name;
        readonly Stopwatch _watch = Stopwatch.StartNew();
        readonly List<string> _lines = new List<string>();
        long _last;

        public TimingLogger(string name) { _name = name; }

        // Records the time since the previous mark (or since creation).
        public void LogTime(string label)
        {
            long now = _watch.ElapsedMilliseconds;
            _lines.Add(label + ": " + (now - _last) + " ms");
            _last = now;
        }

        public void LogToConsole()
        {
            var text = new StringBuilder(_name + " (" + _watch.ElapsedMilliseconds + " ms)");
            foreach (var line in _lines) text.Append('\n').Append(line);
            UnityEngine.Debug.Log(text.ToString());
        }
    }
}
