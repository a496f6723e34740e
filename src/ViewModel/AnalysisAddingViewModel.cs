/*
 * The order form for new analyses of the open patient: today's price list of the branch with a
 * chosen and a free box per item, the sending doctor and the research's auto print and e-mail
 * flags. AnalysisDate, set through Ctrl+D, back-dates the research.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Nelibur.ObjectMapper;
using WinUI.Communication;
using WinUI.Models.EntityData;

namespace WinUI.ViewModel
{
    public sealed class AnalysisAddingViewModel : ViewModelBase
    {
        private DateTime? analysisDate;

        public AnalysisAddingViewModel(PatientViewModel patient)
        {
            Items = ServerConnector.GetTodayPriceList(patient.Id).ConvertAll(x => new PriceListTodayItemViewModel
            {
                PriceListItem = TinyMapper.Map<PriceListModel>(x.PriceListItem),
                TodayCount = x.TodayCount
            });
            Doctors = ServerConnector.GetAllDoctors();
        }

        public DateTime? AnalysisDate
        {
            get => analysisDate;
            set => Set(ref analysisDate, value);
        }

        public Guid DoctorId { get; set; }

        public List<DoctorModel> Doctors { get; }

        public bool IsAutoEmail { get; set; }

        public bool IsAutoPrint { get; set; }

        public List<PriceListTodayItemViewModel> Items { get; }

        public List<AnalysisModel> GetChosenAnalyses() => Items.Where(x => x.IsChosen).Select(x => new AnalysisModel
        {
            PriceListItem = x.PriceListItem,
            Type = x.PriceListItem.AnalysisType,
            IsFree = x.IsFree
        }).ToList();

        /// <summary>
        /// The research of the current branch, dated AnalysisDate or now.
        /// </summary>
        public ResearchModel ToModel() => new ResearchModel
        {
            AffiliateId = App.CurrentAffiliateId,
            DoctorId = DoctorId,
            IsAutoPrint = IsAutoPrint,
            IsAutoEmail = IsAutoEmail,
            CreationDate = AnalysisDate ?? DateTime.Now
        };
    }
}
