/*
 * Runs Python code inside a per-instance scope and converts values both ways between PValue and
 * IronPython runtime objects. All instances share one engine, but each owns its own scope, so
 * variables and executed code persist per instance. The indexer and the results of AddFile and
 * AddString all go through PythonToPValue or PValueToPython, which recurse into lists and
 * dictionaries. Functions are wrapped so that each call across the boundary converts its arguments
 * and its result again.
 */
using System;
using System.Dynamic;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using IronPython.Hosting;
using IronPython.Runtime;
using IronPython.Runtime.Operations;
using Packable;

namespace Ottoscript.IronPython
{
    public class IronPythonInstance : Instance
    {
        private delegate object VariableDelegate(params object[] arguments);
        /// <summary>
        /// Static, so the engine is created by the first constructor call and reused by every later
        /// instance.
        /// </summary>
        private static Microsoft.Scripting.Hosting.ScriptEngine Engine;
        private Microsoft.Scripting.Hosting.ScriptScope Scope;

        public IronPythonInstance()
        {
            if (Engine == null)
            {
                Engine = Python.CreateEngine();
            }
            Scope = Engine.CreateScope();
        }

        public override PValue this[string name]
        {
            get
            {
                return PythonToPValue(Scope.GetVariable(name));
            }
            set
            {
                Scope.SetVariable(name, PValueToPython(value));
            }
        }

        public override PValue AddFile(string filename)
        {
            // The code runs in this instance's scope, so names it defines stay visible to the
            // indexer and to later AddFile or AddString calls.
            var result = Engine.CreateScriptSourceFromFile(filename).Execute(Scope);
            return PythonToPValue(result);
        }

        public override PValue AddString(string code, string from)
        {
            var result = Engine.CreateScriptSourceFromString(code, from).Execute(Scope);
            return PythonToPValue(result);
        }

        public object PValueToPython(PValue val)
        {
            if (val.Type == PType.Null)
            {
                return null;
            }
            else if (val.Type == PType.Boolean)
            {
                return val.ToBoolean();
            }
            else if (val.Type == PType.String)
            {
                return val.ToString();
            }
            else if (PConverter.isInteger(val.Type))
            {
                return val.ToInt64();
            }
            else if (PConverter.isReal(val.Type))
            {
                return val.ToFloat64();
            }
            else if (val.Type == PType.Array)
            {
                // Elements convert recursively, so a nested array becomes a nested PythonList.
                return new PythonList(DefaultContext.Default, val.ToArray().Select(x => PValueToPython(x)).ToList());
            }
            else if (val.Type == PType.Object)
            {
                var dict = new PythonDictionary();
                foreach (var kvp in val.ToObject())
                {
                    dict.Add(kvp.Key, PValueToPython(kvp.Value));
                }
                return dict;
            }
            else if (val.Type == PType.Function)
            {
                var func = val.ToFunction();

                // Python passes its arguments as an object array; they are packed into one PArray,
                // the PValue function is called, and its result is converted back.
                return new VariableDelegate(args =>
                {
                    var arr = new PArray();
                    foreach (var arg in args)
                    {
                        arr.Add(PythonToPValue(arg));
                    }
                    var result = func(arr);
                    return PValueToPython(result);
                });
            }

            throw new NotImplementedException(string.Format("Cannot call PValueToPython for type {0}.", val.Type));
        }

        public PValue PythonToPValue(object val)
        {
            if (val == null)
            {
                return new PValue();
            }
            if (val is bool)
            {
                return (PValue)((bool)val);
            }
            if (val is string)
            {
                return (PValue)((string)val);
            }
            if (val is short)
            {
                return (PValue)((short)val);
            }
            if (val is int)
            {
                return (PValue)((int)val);
            }
            if (val is long)
            {
                return (PValue)((long)val);
            }
            if (val is BigInteger big)
            {
                // The explicit cast throws OverflowException when the Python integer lies outside
                // the Int64 range, for example 2**63.
                return (PValue)((long)big);
            }
            if (val is double)
            {
                return (PValue)((double)val);
            }
            // VariableDelegate is matched here so that a function produced by PValueToPython
            // becomes a callable PValue again.
            if (val is PythonFunction || val is VariableDelegate)
            {
                return new PValue(arr =>
                {
                    var cargs = new object[arr.Count];
                    for (var i=0; i < arr.Count; i++)
                    {
                        cargs[i] = PValueToPython(arr[i]);
                    }
                    // PythonCalls.Call invokes Python functions and wrapped delegates the same
                    // way.
                    var ret = PythonCalls.Call(val, cargs);
                    return PythonToPValue(ret);
                });
            }
            if (val is PythonDictionary dict)
            {
                var obj = new PObject();
                foreach (var kvp in dict)
                {
                    // Keys become strings, so distinct Python keys such as 1 and '1' both map to
                    // the name "1".
                    obj.Add(kvp.Key.ToString(), PythonToPValue(kvp.Value));
                }
                return obj;
            }
            if (val is PythonList lst)
            {
                var arr = new PArray();
                foreach (var item in lst)
                {
                    arr.Add(PythonToPValue(item));
                }
                return arr;
            }

            // Any other Python type, such as a tuple or a set, reaches this throw.
            throw new NotImplementedException(string.Format("Cannot call PythonToPValue for type {0}.", val.GetType()));

        }

    }
}
