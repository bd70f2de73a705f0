// Stand-in for the COM Microsoft Script Control (msscript.ocx, interop namespace MSScriptControl),
// which exists only on 32-bit Windows. Only the members the plug-ins call: Language, AddCode and
// Run(name, ref args). The script is handed to the Jint JavaScript engine (NuGet Jint).
using System;

namespace MSScriptControl
{
    public interface ScriptControl
    {
        string Language { get; set; }
        void AddCode(string code);
        object Run(string procedureName, ref object[] parameters);
    }

    public class ScriptControlClass : ScriptControl
    {
        private readonly Jint.Engine engine = new Jint.Engine();

        public string Language { get; set; }

        public void AddCode(string code)
        {
            if (!string.Equals(Language, "JavaScript", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(Language, "JScript", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Script language not supported: " + Language);
            }
            engine.Execute(code);
        }

        public object Run(string procedureName, ref object[] parameters)
        {
            object result = engine.Invoke(procedureName, parameters ?? new object[0]).ToObject();
            // The COM control hands back whole numbers that fit as Int32 (VT_I4), not doubles.
            if (result is double d && d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue)
            {
                return (int)d;
            }
            return result;
        }
    }
}
