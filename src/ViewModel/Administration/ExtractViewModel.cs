/*
 * Builds the period report. The constructor loads the filter books from the server and puts an
 * empty entry at the head of each list. MakeExtractCommand, enabled while From is not after To,
 * sends the date range and the four chosen ids to the server. It then fills Items with one row per
 * returned item, a totals row and a new-card row. Items is cleared first, so each run replaces the
 * previous table.
 */
using Contracts.DataContracts.EntityData;
using Contracts.Requests;
using Contracts.Responses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using WinUI.Communication;
using System.Windows.Input;
using System.Globalization;

namespace WinUI.ViewModel.Administration
{
	public sealed class ExtractViewModel : ViewModelBase
	{
		#region Constructors

		public ExtractViewModel()
		{
			From = DateTime.Now;
			To = DateTime.Now;
			MakeExtractCommand = new RelayCommand(MakeExtractExecute, CanExtractExecute);
			Items = new ObservableCollection<ExtractItemViewModel>();
			// The books are fetched once, synchronously, when the view model is created.
			Books = ServerConnector.GetExtractBooks();
			// Gives each filter a blank first choice; the Guid ids stay at their default until the
			// user picks an entry.
			AddFirstEmptyItemToBooks();
		}

		#endregion

		#region Public Properties

		public Guid AffiliateId { get; set; }

		public GetExtractBooksResponse Books { get; private set; }

		public Guid DoctorId { get; set; }

		public Guid ExecutorId { get; set; }

		public DateTime From { get; set; }

		public ObservableCollection<ExtractItemViewModel> Items { get; set; }

		public ICommand MakeExtractCommand { get; set; }

		public Guid PriceListItemId { get; set; }

		public DateTime To { get; set; }

		#endregion

		#region Methods

		private void AddFirstEmptyItemToBooks()
		{
			Books.Affiliates.Insert(0, BookItemDto.Empty);
			Books.Doctors.Insert(0, BookItemDto.Empty);
			Books.Executors.Insert(0, BookItemDto.Empty);
			Books.PriceListItems.Insert(0, BookItemDto.Empty);
		}

		/// <summary>
		/// Equal dates are allowed, so a one-day report has From and To on the same day.
		/// </summary>
		private bool CanExtractExecute() => From <= To;

		private void MakeExtractExecute()
		{
			Items.Clear();
			var extract = ServerConnector.GetExtract(new GetExtractRequest
			{
				From = From,
				To = To,
				AffiliateId = AffiliateId,
				ExecutorId = ExecutorId,
				DoctorId = DoctorId,
				PriceListItemId = PriceListItemId
			});
			foreach (var item in extract.Items.Select(ExtractItemViewModel.FromExtractItem))
				Items.Add(item);
			// Each column is summed over the returned items, e.g. counts 3 and 5 give "8"; an
			// empty result gives zeros.
			Items.Add(new ExtractItemViewModel
			{
				AnalysisName = "Итого:",
				Count = extract.Items.Sum(x => x.Count).ToString(CultureInfo.CurrentCulture),
				Cost = extract.Items.Sum(x => x.Cost).ToString(CultureInfo.CurrentCulture),
				FreeCount = extract.Items.Sum(x => x.FreeCount).ToString(CultureInfo.CurrentCulture)
			});
			// Only the Count cell carries the new-card number; the other cells are blank strings.
			Items.Add(new ExtractItemViewModel
			{
				AnalysisName = "Новых карт за период:",
				Count = extract.NewCardCount.ToString(CultureInfo.CurrentCulture),
				Cost = "",
				FreeCount = ""
			});
		}

		#endregion
	}
}
