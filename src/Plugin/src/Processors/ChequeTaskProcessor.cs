/*
 * Cash-register task hook that answers every before/after callback for pay-in, pay-out, X and Z
 * reports, session opening and cheque actions by writing one information log entry with the method
 * name. No callback reads its arguments, changes an amount or shows a view, so the cash-register
 * operations go ahead unchanged. The only non-void hook, BeforeDoCheckAction, hands back a newly
 * constructed default result. The instance is used through a remoting proxy, and its lease is made
 * infinite so that proxy does not go stale.
 */
using System;
using Plugin.Sdk.Attributes;
using Resto.Front.Api;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.Processors
{
    /// <summary>
    /// Процессор для работы с функцией касса, например создание X, Z отчета, пробития чека внесения и снятия ДС через кассу
    /// </summary>
    [Precreation]
    public sealed class ChequeTaskProcessor : MarshalByRefObject, IChequeTaskProcessor
    {
        private readonly ILogger _logger;

        /// <inheritdoc />
        public bool IsPrimary => false;

        /// <inheritdoc />
        public ChequeTaskProcessor(ILogger logger)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public override object InitializeLifetimeService()
        {
            // Under .NET Remoting a null lease means an infinite lifetime; with the default lease
            // the object would be released after a period without calls, and later calls through
            // the host's proxy would fail.
            return null;
        }
        
        /// <inheritdoc />
        public void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager)
        {
            // Structured template: MethodName is captured as a named property of the log event,
            // not only formatted into the message text.
            _logger.Information("Call {MethodName}", nameof(BeforePayIn));
        }
        
        /// <inheritdoc />
        public void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession, IUser cashier, IViewManager viewManager)
        {
            // sumToPayOut is passed by ref but left as it is, so the pay-out amount requested at
            // the register goes through unchanged.
            _logger.Information("Call {MethodName}", nameof(BeforePayOut));
        }
        
        /// <inheritdoc />
        public void AfterDoCheckAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterDoCheckAction));
        }
        
        /// <inheritdoc />
        public void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterPayIn));
        }
        
        /// <inheritdoc />
        public void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterPayOut));
        }
        
        /// <inheritdoc />
        public void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterXReport));
        }
        
        /// <inheritdoc />
        public void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterZReport));
        }
        
        /// <inheritdoc />
        public void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforeXReport));
        }
        
        /// <inheritdoc />
        public void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforeZReport));
        }
        
        /// <inheritdoc />
        public BeforeDoCheckActionResult BeforeDoCheckAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforeDoCheckAction));
            // A default-constructed result is returned rather than null, so the caller gets an
            // object back from this hook on every call.
            return new BeforeDoCheckActionResult();
        }

        /// <inheritdoc />
        public void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(BeforeOpenSession));
        }

        /// <inheritdoc />
        public void AfterOpenSession(ICashRegisterInfo device, PostResult result, IViewManager viewManager)
        {
            _logger.Information("Call {MethodName}", nameof(AfterOpenSession));
        }
    }
}
