/*
 * Runs an application command made by a caller-supplied factory delegate. The arguments are
 * traced, the delegate builds the command, the XTApplication stores and executes it, and a
 * completion line is traced before the command is returned. An exception from building or
 * executing goes to HandleException together with the command type's name. The five overloads
 * follow this same path for two to six arguments and use no fields, so nothing is kept between
 * calls.
 */
using System;
using System.Diagnostics;
using DalteRen;
using XTCore.Commands;

namespace XTCore
{
    /// <summary>
    /// HandleException is not declared here, so the unqualified calls to it resolve to a member
    /// inherited from CallHelper.
    /// </summary>
    public class XTCallHelper : CallHelper
    {
        #region Static Methods

        /// <summary>
        /// The ExecuteCommand overloads differ only in how many arguments the creator takes.
        /// </summary>
        public static TCommand ExecuteCommand<TCommand, TParam1, TParam2>(Func<TParam1, TParam2, TCommand> creator, XTApplication app, TParam1 param1, TParam2 param2) where TCommand : class,ICommand
        {
            // The parameters are written to the trace through string concatenation, so a null one
            // shows as nothing between the separators.
            Trace.TraceInformation("Executing Command " + typeof(TCommand).Name + " |" + param1 + "|" + param2);
            // cmd starts as null so it is assigned on every path to the return; if the creator
            // throws and HandleException returns instead of throwing, null is what the caller gets
            // back.
            TCommand cmd = null;
            try
            {
                cmd = creator.Invoke(param1, param2);
                // The command is built and stored inside the try block, so a failure in the
                // creator is handled the same way as one during execution.
                app.StoreAndExecute(cmd);
            }
            catch (Exception ex)
            {
                // HandleException traces the exception and throws it again.
                HandleException(typeof(TCommand).Name, ex);
            }

            // This line is reached only when no exception left the try block; it names the type
            // but not the arguments, so it pairs with its Executing line only by type name and
            // order.
            Trace.TraceInformation("Command Executed " + typeof(TCommand).Name);
            // The returned object is the same instance that was passed to StoreAndExecute, so the
            // caller sees whatever state execution left on it.
            return cmd;
        }

        public static TCommand ExecuteCommand<TCommand, TParam1, TParam2, TParam3>(Func<TParam1, TParam2, TParam3, TCommand> creator, XTApplication app, TParam1 param1, TParam2 param2, TParam3 param3) where TCommand : class, ICommand
        {
            // With arguments 5, "x" and null the traced line ends in " |5|x|", the same layout the
            // other overloads use.
            Trace.TraceInformation("Executing Command " + typeof(TCommand).Name + " |" + param1 + "|" + param2 + "|" + param3);
            TCommand cmd = null;
            try
            {
                cmd = creator.Invoke(param1, param2, param3);
                app.StoreAndExecute(cmd);
            }
            catch (Exception ex)
            {
                HandleException(typeof(TCommand).Name, ex);
            }

            Trace.TraceInformation("Command Executed " + typeof(TCommand).Name);
            return cmd;
        }

        public static TCommand ExecuteCommand<TCommand, TParam1, TParam2, TParam3, TParam4>(Func<TParam1, TParam2, TParam3, TParam4, TCommand> creator, XTApplication app, TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4) where TCommand : class,ICommand
        {
            // The arguments are turned into text before the try block, so an argument whose
            // ToString throws fails here without reaching HandleException.
            Trace.TraceInformation("Executing Command " + typeof(TCommand).Name + " |" + param1 + "|" + param2 + "|" + param3 + "|" + param4);
            TCommand cmd = null;
            try
            {
                cmd = creator.Invoke(param1, param2, param3, param4);
                app.StoreAndExecute(cmd);
            }
            catch (Exception ex)
            {
                // The type name passed here is the generic argument, not the runtime type of cmd,
                // which is still null when the creator failed.
                HandleException(typeof(TCommand).Name, ex);
            }

            Trace.TraceInformation("Command Executed " + typeof(TCommand).Name);
            return cmd;
        }

        public static TCommand ExecuteCommand<TCommand, TParam1, TParam2, TParam3, TParam4, TParam5>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, TCommand> creator, XTApplication app, TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5) where TCommand : class, ICommand
        {
            Trace.TraceInformation("Executing Command " + typeof(TCommand).Name + " |" + param1 + "|" + param2 + "|" + param3 + "|" + param4 + "|" + param5);
            TCommand cmd = null;
            try
            {
                cmd = creator.Invoke(param1, param2, param3, param4, param5);
                app.StoreAndExecute(cmd);
            }
            catch (Exception ex)
            {
                HandleException(typeof(TCommand).Name, ex);
            }

            Trace.TraceInformation("Command Executed " + typeof(TCommand).Name);
            return cmd;
        }

        public static TCommand ExecuteCommand<TCommand, TParam1, TParam2, TParam3, TParam4, TParam5, TParam6>(Func<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TCommand> creator, XTApplication app, TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5, TParam6 param6) where TCommand : class, ICommand
        {
            Trace.TraceInformation("Executing Command " + typeof(TCommand).Name + " |" + param1 + "|" + param2 + "|" + param3 + "|" + param4 + "|" + param5 + "|" + param6);
            TCommand cmd = null;
            try
            {
                cmd = creator.Invoke(param1, param2, param3, param4, param5, param6);
                app.StoreAndExecute(cmd);
            }
            catch (Exception ex)
            {
                HandleException(typeof(TCommand).Name, ex);
            }

            Trace.TraceInformation("Command Executed " + typeof(TCommand).Name);
            // A null from the creator is handed on to StoreAndExecute unchanged, and if that call
            // does not throw, null is returned here.
            return cmd;
        }
        #endregion
    }
}
