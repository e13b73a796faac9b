/*
 * Tests the IronPython engine through Instance and the Packable values: keywords and instance
 * isolation, expression results, running files, value conversion in both directions, and function
 * calls either way. xUnit constructs the class anew for every test, so each test gets its own
 * Instance from the field initializer, and names set in one test never reach another.
 */
using System;
using System.IO;
using System.Linq;
using Ottoscript.IronPython;
using Packable;
using Xunit;

namespace Ottoscript.IronPython.Tests
{
    public class IronPythonProviderTests
    {
        private readonly Instance Python = new IronPythonProvider().Provide();

        [Fact]
        public void ProviderGivesPythonAndSeparateInstances()
        {
            var provider = new IronPythonProvider();
            Assert.Equal(new[] { "python" }, provider.GetKeywords());
            provider.Provide().AddString("x = 1", "a");
            // A name set in one instance is absent from a fresh one, and reading an unset name
            // throws MissingMemberException.
            Assert.Throws<MissingMemberException>(() => provider.Provide()["x"]);
        }

        [Fact]
        public void AddStringGivesExpressionValueAndNullForStatements()
        {
            var sum = Python.AddString("1+2", "test");
            Assert.True(PConverter.isInteger(sum.Type));
            Assert.Equal(3, sum.ToInt64());
            // A statement such as an assignment yields a Null value instead of throwing.
            Assert.Equal(PType.Null, Python.AddString("y = 2", "test").Type);
        }

        [Fact]
        public void AddFileRunsPythonFile()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "def twice(x):\n    return x * 2\nname = twice('ab')\n");
            Python.AddFile(file);
            // The file is deleted before the name is read, so the value can only come from code
            // that AddFile already ran.
            File.Delete(file);
            Assert.Equal("abab", Python["name"].ToString());
        }

        [Fact]
        public void ReadsPythonValues()
        {
            Python.AddString("n = None\nb = True\ns = 'hi'\ni = 7\nf = 1.5\nbig = 2**40\nl = [1, 'a']\nd = {'k': {'x': [2]}}\ndef g(): pass", "test");
            Assert.Equal(PType.Null, Python["n"].Type);
            Assert.True(Python["b"].ToBoolean());
            Assert.Equal("hi", Python["s"].ToString());
            Assert.Equal(7, Python["i"].ToInt64());
            Assert.Equal(1.5, Python["f"].ToFloat64());
            // 2**40 does not fit in Int32, so this checks that large Python integers come back
            // intact: 1L << 40 is 1099511627776.
            Assert.Equal(1L << 40, Python["big"].ToInt64());
            var list = Python["l"].ToArray();
            Assert.Equal(1, list[0].ToInt64());
            Assert.Equal("a", list[1].ToString());
            // A list inside a dict inside a dict shows that conversion recurses through both kinds
            // of container.
            var inner = Python["d"].ToObject()["k"].ToObject()["x"].ToArray();
            Assert.Equal(2, inner.Single().ToInt64());
            // A Python def reads back with type Function.
            Assert.Equal(PType.Function, Python["g"].Type);
        }

        [Fact]
        public void SetValuesArriveInPython()
        {
            Python["n"] = new PValue();
            Python["b"] = true;
            Python["s"] = "ab";
            Python["i"] = 4L;
            Python["f"] = 0.5;
            Python["a"] = new PArray { 1, "x" };
            Python["o"] = new PObject { { "k", 3 } };
            // One Python list collects every check: i * 2 + f is 4 * 2 + 0.5 = 8.5, and o['k'] + 1
            // is 3 + 1 = 4.
            var result = Python.AddString("[n is None, b, len(s), i * 2 + f, len(a), a[1], o['k'] + 1]", "test").ToArray();
            Assert.True(result[0].ToBoolean());
            Assert.True(result[1].ToBoolean());
            Assert.Equal(2, result[2].ToInt64());
            Assert.Equal(8.5, result[3].ToFloat64());
            Assert.Equal(2, result[4].ToInt64());
            Assert.Equal("x", result[5].ToString());
            Assert.Equal(4, result[6].ToInt64());
            // Values set from C# also read back, both through the indexer and as an expression
            // result.
            Assert.Equal("x", Python["a"].ToArray()[1].ToString());
            Assert.Equal(3, Python.AddString("o", "test").ToObject()["k"].ToInt64());
        }

        [Fact]
        public void HostCallsPythonFunction()
        {
            Python.AddString("def add(a, b):\n    return a + b", "test");
            var add = Python["add"].ToFunction();
            // Arguments go in as a PArray in call order, so add(2, 3) gives 5.
            Assert.Equal(5, add(new PArray { 2, 3 }).ToInt64());
        }

        [Fact]
        public void PythonCallsHostFunction()
        {
            // A host delegate receives all Python call arguments in one PArray, so count(1, 'a',
            // None) sees three and count() sees none.
            Python["count"] = new PValue(args => args.Count);
            Python["echo"] = new PValue(args => args[0]);
            Assert.Equal(1, Python["count"].ToFunction()(new PArray { 2 }).ToInt64());
            Assert.Equal(3, Python.AddString("count(1, 'a', None)", "test").ToInt64());
            Assert.Equal(0, Python.AddString("count()", "test").ToInt64());
            // echo returns its first argument unchanged, and Python then concatenates it as a str.
            Assert.Equal("hi!", Python.AddString("echo('hi') + '!'", "test").ToString());
        }

        [Fact]
        public void UnconvertibleAndUnsetValuesThrow()
        {
            // A tuple has no PValue conversion, so evaluating one throws NotImplementedException.
            Assert.Throws<NotImplementedException>(() => Python.AddString("(1, 2)", "test"));
            Assert.Throws<MissingMemberException>(() => Python["never"]);
        }
    }
}
