namespace DalteRen
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Calls a function or procedure of the backend, traces the call and hands an error to HandleException
    /// </summary>
    public class CallHelper
    {
        /// <summary>
        /// The traced name is the delegate's target method name, so pass a method group to get a
        /// readable name in the trace.
        /// </summary>
        public static TR CallFunction<TR>(Func<TR> function)
        {
            return Call(function.Method.Name, function);
        }

        public static TR CallFunction<TR, T1>(Func<T1, TR> function, T1 p1)
        {
            return Call(function.Method.Name, () => function(p1));
        }

        public static TR CallFunction<TR, T1, T2>(Func<T1, T2, TR> function, T1 p1, T2 p2)
        {
            return Call(function.Method.Name, () => function(p1, p2));
        }

        public static TR CallFunction<TR, T1, T2, T3>(Func<T1, T2, T3, TR> function, T1 p1, T2 p2, T3 p3)
        {
            return Call(function.Method.Name, () => function(p1, p2, p3));
        }

        public static TR CallFunction<TR, T1, T2, T3, T4>(Func<T1, T2, T3, T4, TR> function, T1 p1, T2 p2, T3 p3, T4 p4)
        {
            return Call(function.Method.Name, () => function(p1, p2, p3, p4));
        }

        /// <summary>
        /// Procedures are wrapped as a Func returning true so they can share Call; the value is
        /// discarded.
        /// </summary>
        public static void CallProcedure<T1>(Action<T1> procedure, T1 p1)
        {
            Call(procedure.Method.Name, () => { procedure(p1); return true; });
        }

        public static void CallProcedure<T1, T2>(Action<T1, T2> procedure, T1 p1, T2 p2)
        {
            Call(procedure.Method.Name, () => { procedure(p1, p2); return true; });
        }

        public static void CallProcedure<T1, T2, T3>(Action<T1, T2, T3> procedure, T1 p1, T2 p2, T3 p3)
        {
            Call(procedure.Method.Name, () => { procedure(p1, p2, p3); return true; });
        }

        public static void CallProcedure<T1, T2, T3, T4>(Action<T1, T2, T3, T4> procedure, T1 p1, T2 p2, T3 p3, T4 p4)
        {
            Call(procedure.Method.Name, () => { procedure(p1, p2, p3, p4); return true; });
        }

        private static TR Call<TR>(string name, Func<TR> call)
        {
            Trace.TraceInformation("Calling " + name);
            try
            {
                return call();
            }
            catch (Exception ex)
            {
                // HandleException rethrows by itself. The throw below only satisfies C#, which
                // cannot tell that the call never returns.
                HandleException(name, ex);
                throw;
            }
        }

        /// <summary>
        /// Traces the error and throws it again, so the caller gets the exception and its message
        /// </summary>
        protected static void HandleException(string name, Exception ex)
        {
            Trace.TraceError("Error in " + name + ": " + ex);
            // Rethrows with the original stack trace kept, where "throw ex" would reset it to this
            // line.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
        }
    }
}
