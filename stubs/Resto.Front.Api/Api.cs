// Stand-in for the iiko Front API (Resto.Front.Api): only the types and members that the plug-in calls.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>
    /// Плагин, который создаёт iiko Front.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// Контекст плагина.
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Операции iiko Front.
        /// </summary>
        public static IOperationService Operations { get; set; }
    }

    /// <summary>
    /// Операции iiko Front.
    /// </summary>
    public interface IOperationService
    {
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback);

        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback);

        ICredentials AuthenticateByPin(string pin);

        void AddWarningMessage(string message);

        IReadOnlyList<IPaymentType> GetPaymentTypes();

        void AddPaymentItem(decimal sum, IPaymentType paymentType, IOrder order, ICredentials credentials);

        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor);
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// Модуль лицензии плагина.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>
    /// The iiko Front IOrder has many more members, such as its items; this stub keeps only these
    /// four.
    /// </summary>
    public interface IOrder
    {
        Guid Id { get; }

        int Number { get; }

        decimal ResultSum { get; }

        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }

        decimal Sum { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
        string Name { get; }
    }

    public interface ICredentials
    {
        IUser User { get; }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
    }

    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.Data.Device
{
    public interface ICashRegisterInfo
    {
        string Name { get; }
    }

    public class CashRegisterChequeExtensions
    {
    }
}

namespace Resto.Front.Api.Data.Device.Results
{
    public class PostResult
    {
        public bool Success { get; set; }
    }

    public class BeforeDoCheckActionResult
    {
    }
}

namespace Resto.Front.Api.Data.Device.Tasks
{
    public class ChequeTask
    {
        public bool IsRefund { get; set; }

        public decimal Sum { get; set; }
    }
}

namespace Resto.Front.Api.Devices
{
    /// <summary>
    /// Обработчик операций кассы.
    /// </summary>
    public interface IChequeTaskProcessor
    {
        bool IsPrimary { get; }

        void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager);

        void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession, IUser cashier, IViewManager viewManager);

        void AfterDoCheckAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IViewManager viewManager);

        void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);

        void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);

        void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager);

        void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager);

        void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);

        void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager);

        BeforeDoCheckActionResult BeforeDoCheckAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager);

        void BeforeOpenSession(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);

        void AfterOpenSession(ICashRegisterInfo device, PostResult result, IViewManager viewManager);
    }
}
