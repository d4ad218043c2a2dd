/*
 * Passes scanned values from dialog windows to subscribers. DialogService calls OnBarcodeScanned
 * when Enter is pressed, and each value reaches only those subscribed at that moment, since the
 * Subject keeps no past values.
 */
using System;
using System.Reactive.Subjects;
using Plugin.Sdk.Wpf.Interfaces;

namespace Plugin.Sdk.Wpf.Services
{
    /// <inheritdoc />
    public sealed class DialogNotifyService : IDialogNotifyService
    {
        private readonly Subject<string> _barcodeScanned = new Subject<string>();

        /// <inheritdoc />
        public IObservable<string> BarcodeScanned => _barcodeScanned;

        /// <summary>
        /// Сообщить об отсканированном значении.
        /// </summary>
        public void OnBarcodeScanned(string value) => _barcodeScanned.OnNext(value);
    }
}
