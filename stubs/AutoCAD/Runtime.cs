// Stand-in for AutoCAD's runtime, database and editor types (accoremgd, acdbmgd): the attributes by
// which AutoCAD finds a plug-in's commands and Lisp functions, the interface it starts a plug-in
// through, and the result buffer handed back to Lisp.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        Session = 0x200000,
    }

    /// <summary>
    /// Type codes of the values handed to and from Lisp.
    /// </summary>
    public enum LispDataType
    {
        Nil = 5019,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal)
        {
        }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }

        public CommandFlags Flags { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName) => GlobalName = globalName;

        public string GlobalName { get; }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct TypedValue
    {
        public TypedValue(int typeCode, object value = null)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }

        public object Value { get; }
    }

    public class ResultBuffer
    {
        readonly List<TypedValue> values;

        public ResultBuffer(params TypedValue[] values) => this.values = new List<TypedValue>(values);

        public TypedValue[] AsArray() => values.ToArray();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// A drawing's command line; the plug-ins only reach it.
    /// </summary>
    public class Editor
    {
    }
}
