/*
 * Loads an assembly from a path and creates an instance of a named type through its parameterless
 * constructor, returning failure as a flag and text instead of throwing. Also reports managed heap
 * size with the loaded assemblies, and forces a full collection.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;


namespace RenleVan.Net
{
    public class NetWrapper
    {     
        public static bool GetInterface([In, MarshalAs(UnmanagedType.BStr)] string dll, [In, MarshalAs(UnmanagedType.BStr)] string classType, [MarshalAs(UnmanagedType.Interface)] out object plugin, [MarshalAs(UnmanagedType.BStr)] out string exceptionString)
        {
            try
            {
                exceptionString = "";
                Assembly asm = Assembly.LoadFrom(dll);
                // GetType returns null for an unknown or non-qualified name; throwing turns that
                // into the same catch path as load failures.
                Type t = asm.GetType(classType) ?? throw new Exception("Type " + classType + " not found");
                ConstructorInfo ctor = t.GetConstructor(Type.EmptyTypes) ?? throw new Exception(".ctor not found");
                plugin = ctor.Invoke(new object[0]) ?? throw new Exception("Object was not created");
                return true;
            }
            catch (Exception ex)
            {
                // Out parameters must be set on every path; the message keeps the full exception
                // text, stack trace included.
                plugin = null;
                exceptionString = ex.ToString();
                return false;
            }
        }

        public static void CheckMemory([MarshalAs(UnmanagedType.BStr)] out string result)
        {
            StringBuilder sb = new StringBuilder();
            // Passing false reads the size without collecting first.
            sb.AppendLine(string.Format("TotalMemory={0}", GC.GetTotalMemory(false)));

            foreach (Assembly item in AppDomain.CurrentDomain.GetAssemblies())
            {
                sb.AppendLine("Dll=" + item.FullName);
            }
            sb.AppendLine(new string('=', 20));

            result = sb.ToString();
        }

        public static void GCCollect()
        {            
            GC.Collect();      
            GC.WaitForPendingFinalizers();
            // The second collection reclaims objects whose finalizers ran during the wait.
            GC.Collect();
        }
    }
}
