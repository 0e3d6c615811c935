using iText.Kernel.Events;
using iText.Kernel.Geom;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;

namespace DrateZa
{
    /// <summary>
    /// Reports progress as pages are added, on the generator's 0-100 scale: the page count divided
    /// by the expected total, times 100.
    /// </summary>
    internal class PdfDocumentEventHandler : IEventHandler
    {
        private readonly Action<float, string> onProgress;

        /// <summary>
        /// The progress can go above 100 when more pages exist than this expected total.
        /// </summary>
        public int TotalPagesCount { get; set; } = 50;

        public PdfDocumentEventHandler(Action<float, string> onProgress) : base()
        {
            this.onProgress = onProgress;
        }

        public void HandleEvent(Event currentEvent)
        {
            var docEvent = (iText.Kernel.Events.PdfDocumentEvent)currentEvent;
            var pagesCount = docEvent.GetDocument().GetNumberOfPages();
            onProgress?.Invoke((100.0f * pagesCount / TotalPagesCount), $"стр. {pagesCount}.");
        }
    }
}
