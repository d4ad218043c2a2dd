// Stand-in for iiko Front: an in-memory host of the API above and its start (Main), which loads a plug-in
// from its folder, creates its IFrontPlugin class and reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Devices;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    /// <summary>
    /// Касса в памяти: кнопки, заказы, оплаты, предупреждения и обработчики операций кассы.
    /// </summary>
    public sealed class InMemoryHost : IOperationService, ICashRegisterInfo
    {
        private readonly Dictionary<string, IUser> _users;

        public InMemoryHost(IEnumerable<string> pins, IEnumerable<string> paymentTypes)
        {
            _users = pins.Distinct().ToDictionary(pin => pin, pin => (IUser) new User($"Пользователь {pin}"));
            PaymentTypes = paymentTypes.Select(name => (IPaymentType) new PaymentType(name)).ToList();
        }

        public string Name => "Касса";

        public List<(string Caption, Action<(IViewManager, IReceiptPrinter)> Callback)> PluginsMenu { get; } = new List<(string, Action<(IViewManager, IReceiptPrinter)>)>();

        public List<(string Caption, Action<(IOrder, IOperationService, IViewManager)> Callback)> OrderEditScreen { get; } = new List<(string, Action<(IOrder, IOperationService, IViewManager)>)>();

        public List<IChequeTaskProcessor> Processors { get; } = new List<IChequeTaskProcessor>();

        public List<IPaymentType> PaymentTypes { get; }

        public List<Order> Orders { get; } = new List<Order>();

        public List<string> Warnings { get; } = new List<string>();

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback) =>
            Add(PluginsMenu, (caption, callback));

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback) =>
            Add(OrderEditScreen, (caption, callback));

        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor) => Add(Processors, processor);

        public ICredentials AuthenticateByPin(string pin) =>
            _users.TryGetValue(pin ?? string.Empty, out var user)
                ? new Credentials(user)
                : throw new UnauthorizedAccessException("Пользователь с таким PIN не найден.");

        public void AddWarningMessage(string message) => Warnings.Add(message);

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

        public void AddPaymentItem(decimal sum, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            if (credentials == null || !PaymentTypes.Contains(paymentType))
            {
                throw new InvalidOperationException("Оплата не может быть добавлена.");
            }

            Orders.Single(o => o.Id == order.Id).PaymentItems.Add(new PaymentItem(paymentType, sum));
        }

        /// <summary>
        /// The callback gets null for both the view manager and the receipt printer, unlike iiko
        /// Front, which passes its own objects.
        /// </summary>
        public void PressPluginsMenuButton(string caption) => PluginsMenu.First(b => b.Caption == caption).Callback((null, null));

        public Order OpenOrder(decimal sum)
        {
            var order = new Order(Orders.Count + 1, sum);
            Orders.Add(order);
            return order;
        }

        /// <summary>
        /// The view manager given to the callback is null here, while iiko Front passes its own.
        /// </summary>
        public void PressOrderEditScreenButton(string caption, IOrder order) =>
            OrderEditScreen.First(b => b.Caption == caption).Callback((order, this, null));

        /// <summary>
        /// Провести операцию кассы через все зарегистрированные обработчики.
        /// </summary>
        public void RunCashRegisterOperation(string operation, decimal sum)
        {
            // The cashier is just one of the users made from the --pin values, or null when none
            // was given; iiko Front passes the user who performs the operation.
            var cashier = _users.Values.FirstOrDefault();
            var result = new PostResult { Success = true };
            var task = new ChequeTask { Sum = sum };
            // Each processor's Before and After calls run back to back with no device operation
            // between them, the result always reports success and the view manager is null; in
            // iiko Front the After calls follow the real operation and get its actual result.
            foreach (var processor in Processors.ToList())
            {
                switch (operation)
                {
                    case "xreport":
                        processor.BeforeXReport(this, cashier, null);
                        processor.AfterXReport(this, result, null);
                        break;
                    case "zreport":
                        processor.BeforeZReport(this, sum, cashier, null);
                        processor.AfterZReport(this, result, cashier, null);
                        break;
                    case "opensession":
                        processor.BeforeOpenSession(this, cashier, null);
                        processor.AfterOpenSession(this, result, null);
                        break;
                    case "payin":
                        // isCloseSession is always false for pay-ins and pay-outs here, so the
                        // close-session case of iiko Front never occurs.
                        processor.BeforePayIn(this, sum, false, cashier, null);
                        processor.AfterPayIn(this, sum, result, null);
                        break;
                    case "payout":
                        var sumToPayOut = sum;
                        processor.BeforePayOut(this, sum, ref sumToPayOut, false, cashier, null);
                        processor.AfterPayOut(this, sumToPayOut, result, null);
                        break;
                    case "cheque":
                        processor.BeforeDoCheckAction(task, this, new CashRegisterChequeExtensions(), null);
                        processor.AfterDoCheckAction(task, result, this, null);
                        break;
                    default:
                        throw new ArgumentException($"Неизвестная операция: {operation}");
                }
            }
        }

        private static IDisposable Add<T>(List<T> list, T item)
        {
            list.Add(item);
            return new Removal(() => list.Remove(item));
        }

        private sealed class Removal : IDisposable
        {
            private Action _remove;

            public Removal(Action remove) => _remove = remove;

            public void Dispose()
            {
                _remove?.Invoke();
                _remove = null;
            }
        }

        private sealed class User : IUser
        {
            public User(string name) => Name = name;

            public string Name { get; }
        }

        private sealed class Credentials : ICredentials
        {
            public Credentials(IUser user) => User = user;

            public IUser User { get; }
        }

        private sealed class PaymentType : IPaymentType
        {
            public PaymentType(string name) => Name = name;

            public string Name { get; }
        }

        private sealed class PaymentItem : IPaymentItem
        {
            public PaymentItem(IPaymentType type, decimal sum)
            {
                Type = type;
                Sum = sum;
            }

            public IPaymentType Type { get; }

            public decimal Sum { get; }
        }
    }

    /// <summary>
    /// Заказ кассы в памяти.
    /// </summary>
    public sealed class Order : IOrder
    {
        public Order(int number, decimal resultSum)
        {
            Number = number;
            ResultSum = resultSum;
        }

        public Guid Id { get; } = Guid.NewGuid();

        public int Number { get; }

        public decimal ResultSum { get; }

        public List<IPaymentItem> PaymentItems { get; } = new List<IPaymentItem>();

        public IReadOnlyList<IPaymentItem> Payments => PaymentItems;
    }

    /// <summary>
    /// Запуск кассы: Resto.Front.Api.exe Plugin.dll [--pin PIN]... [--payment-type NAME]...
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var pluginPath = Path.GetFullPath(args[0]);
            var folder = Path.GetDirectoryName(pluginPath);
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                var file = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };

            var host = new InMemoryHost(Values(args, "--pin"), Values(args, "--payment-type"));
            PluginContext.Operations = host;
            var plugin = (IFrontPlugin) Activator.CreateInstance(LoadableTypes(Assembly.LoadFrom(pluginPath))
                .First(t => typeof(IFrontPlugin).IsAssignableFrom(t) && !t.IsAbstract));
            Console.WriteLine("Команды: buttons | press <кнопка> | order <сумма> <кнопка> | orders | "
                              + "xreport | zreport | opensession | payin <сумма> | payout <сумма> | cheque <сумма> | quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (words.FirstOrDefault())
                    {
                        case null:
                            break;
                        case "buttons":
                            host.PluginsMenu.ForEach(b => Console.WriteLine($"Меню плагинов: {b.Caption}"));
                            host.OrderEditScreen.ForEach(b => Console.WriteLine($"Экран заказа: {b.Caption}"));
                            break;
                        case "press":
                            host.PressPluginsMenuButton(line.Trim().Substring(6));
                            break;
                        case "order":
                            host.PressOrderEditScreenButton(words[2], host.OpenOrder(Sum(words[1])));
                            break;
                        case "orders":
                            foreach (var order in host.Orders)
                            {
                                Console.WriteLine($"Заказ {order.Number} на {order.ResultSum}: "
                                                  + string.Join(", ", order.Payments.Select(p => $"{p.Type.Name} {p.Sum}")));
                            }

                            host.Warnings.ForEach(w => Console.WriteLine($"Предупреждение: {w}"));
                            break;
                        default:
                            host.RunCashRegisterOperation(words[0], words.Length > 1 ? Sum(words[1]) : 0);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"Ошибка: {e.Message}");
                }
            }

            plugin.Dispose();
        }

        private static decimal Sum(string value) => decimal.Parse(value, CultureInfo.InvariantCulture);

        private static IEnumerable<string> Values(string[] args, string name) =>
            args.Select((arg, i) => arg == name && i + 1 < args.Length ? args[i + 1] : null).Where(v => v != null);

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
