// Stand-in for the lab server: the data in memory, its seed and one handler per request.
// One lock guards everything; answers are serialized inside it.
using Contracts.DataContracts;
using Contracts.DataContracts.EntityData;
using Contracts.Requests;
using Contracts.Requests.AddOrUpdate;
using Contracts.Requests.GetAll;
using Contracts.Requests.GetById;
using Contracts.Requests.Removals;
using Contracts.Requests.Updates;
using Contracts.Responses;
using Core.Helpers;
using Dal.Enums;
using Newtonsoft.Json;

namespace Server
{
    public sealed class Store
    {
        private readonly object sync = new object();
        private readonly List<AffiliateDto> affiliates = new();
        private readonly List<DoctorDto> doctors = new();
        private readonly List<DiagnosisDto> diagnoses = new();
        private readonly List<UserDto> users = new();
        private readonly List<PriceListItemDto> priceList = new();
        private readonly List<PatientDto> patients = new();
        private readonly List<ResearchDto> researches = new();
        private readonly List<AnalysisDto> analyses = new();
        private readonly Dictionary<Guid, DateTime> patientCreated = new();

        public Store()
        {
            Seed();
        }

        /// <summary>
        /// The answer as JSON. An unknown request or a missing entity throws KeyNotFoundException.
        /// </summary>
        public string Handle(object request)
        {
            lock (sync)
            {
                return JsonConvert.SerializeObject(Dispatch(request));
            }
        }

        private object Dispatch(object request) => request switch
        {
            UserLoginRequest r => Login(r),
            GetAllAffiliatesRequest => affiliates,
            GetAllDiagnosesRequest => diagnoses,
            GetAllDoctorsRequest => doctors,
            GetAllUsersRequest => users,
            GetAllExecutorsRequest => Executors().ToList(),
            GetPriceListRequest => priceList,
            GetPatientRequest r => Find(patients, r.Id),
            GetUserRequest r => Find(users, r.Id),
            GetAnalysesByPatientRequest r => Joined().Where(x => x.Research.PatientId == r.PatientId)
                .Select(x => WithResearch(x.Analysis)).ToList(),
            UpdateDiagnosesRequest r => Upsert(diagnoses, r.Items),
            UpdateDoctorsRequest r => Upsert(doctors, r.Items),
            UpdatePriceListRequest r => Upsert(priceList, r.Items),
            UpdateUsersRequest r => Upsert(users, r.Items),
            RemoveAnalysisRequest r => Remove(analyses, r.Id),
            RemoveDiagnosisRequest r => Remove(diagnoses, r.Id),
            RemoveDoctorRequest r => Remove(doctors, r.Id),
            RemovePatientRequest r => RemovePatient(r.Id),
            RemovePriceListItemRequest r => Remove(priceList, r.Id),
            RemoveUserRequest r => Remove(users, r.Id),
            AddOrUpdatePatientRequest r => SavePatient(r.Dto),
            AddOrUpdateResearchRequest r => Save(researches, r.Dto),
            AddOrUpdateAnalysisRequest r => SaveAnalysis(r.Dto),
            SearchPatientsRequest r => Search(r),
            GetTodayPriceListRequest r => TodayPriceList(r),
            GetTodayJournalRequest r => TodayJournal(r.AffiliateId),
            GetExtractBooksRequest => Books(),
            GetExtractRequest r => Extract(r),
            _ => throw new KeyNotFoundException(request.GetType().Name),
        };

        private static T Save<T>(List<T> list, T item) where T : DtoBase
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (item.Id == Guid.Empty)
            {
                item.Id = Guid.NewGuid();
            }

            var index = list.FindIndex(x => x.Id == item.Id);
            if (index < 0)
            {
                list.Add(item);
            }
            else
            {
                list[index] = item;
            }

            return item;
        }

        private static List<T> Upsert<T>(List<T> list, List<T> items) where T : DtoBase
            => (items ?? new List<T>()).ConvertAll(x => Save(list, x));

        private static object Remove<T>(List<T> list, Guid id) where T : DtoBase
        {
            list.RemoveAll(x => x.Id == id);
            return null;
        }

        private static T Find<T>(List<T> list, Guid id) where T : DtoBase
            => list.FirstOrDefault(x => x.Id == id) ?? throw new KeyNotFoundException(id.ToString());

        private static string FullName(params string[] parts)
            => string.Join(" ", parts.Where(x => !string.IsNullOrWhiteSpace(x)));

        private static bool Starts(string value, string prefix)
            => string.IsNullOrWhiteSpace(prefix)
                || (value ?? string.Empty).StartsWith(prefix.Trim(), StringComparison.OrdinalIgnoreCase);

        private IEnumerable<UserDto> Executors() => users.Where(x => x.Role == Role.Analyst);

        private IEnumerable<(AnalysisDto Analysis, ResearchDto Research)> Joined()
            => analyses.Join(researches, a => a.ResearchId, r => r.Id, (a, r) => (a, r));

        private string PatientName(Guid id)
        {
            var p = patients.FirstOrDefault(x => x.Id == id);
            return p == null ? string.Empty : FullName(p.LastName, p.FirstName, p.Patronymic);
        }

        private AnalysisDto WithResearch(AnalysisDto analysis)
        {
            var copy = JsonConvert.DeserializeObject<AnalysisDto>(JsonConvert.SerializeObject(analysis));
            copy.Research = researches.FirstOrDefault(x => x.Id == analysis.ResearchId);
            return copy;
        }

        private UserLoginResult Login(UserLoginRequest r)
        {
            var user = users.FirstOrDefault(x => x.Login == r.Login && x.Password == r.PasswordHash);
            return new UserLoginResult { IsAuthenticated = user != null, User = user };
        }

        private PatientDto SavePatient(PatientDto dto)
        {
            Save(patients, dto);
            patientCreated.TryAdd(dto.Id, DateTime.Now);
            return dto;
        }

        private object RemovePatient(Guid id)
        {
            var own = researches.Where(x => x.PatientId == id).Select(x => x.Id).ToHashSet();
            analyses.RemoveAll(x => own.Contains(x.ResearchId));
            researches.RemoveAll(x => own.Contains(x.Id));
            patientCreated.Remove(id);
            return Remove(patients, id);
        }

        private AnalysisFinishedResponse SaveAnalysis(AnalysisDto dto)
        {
            var item = priceList.FirstOrDefault(x => x.Id == dto?.PriceListItem?.Id);
            var wasFinished = analyses.Any(x => x.Id == dto?.Id && x.IsFinished);
            Save(analyses, dto);
            dto.Research = null;
            dto.PriceListItem = item ?? dto.PriceListItem;

            var response = new AnalysisFinishedResponse { Analysis = WithResearch(dto) };
            var all = analyses.Where(x => x.ResearchId == dto.ResearchId).ToList();
            var research = researches.FirstOrDefault(x => x.Id == dto.ResearchId);
            if (research != null && !wasFinished && all.All(x => x.IsFinished))
            {
                response.AnalysisIds = all.ConvertAll(x => x.Id);
                response.IsAutoEmail = research.IsAutoEmail;
                response.IsAutoPrint = research.IsAutoPrint;
            }

            return response;
        }

        private SearchPatientsResponse Search(SearchPatientsRequest r)
        {
            var found = patients.Where(p => Starts(p.LastName, r.LastName) && Starts(p.FirstName, r.FirstName)
                && Starts(p.Patronymic, r.Patronymic) && Starts(p.Phone, r.Phone) && Starts(p.Email, r.Email)
                && (r.BirthDate == null || p.BirthDate?.Date == r.BirthDate.Value.Date));
            return new SearchPatientsResponse
            {
                Items = found.Select(p =>
                {
                    var own = Joined().Where(x => x.Research.PatientId == p.Id).Select(x => x.Analysis).ToList();
                    var dates = researches.Where(x => x.PatientId == p.Id).Select(x => (DateTime?)x.CreationDate);
                    return new SearchPatientsResponseItem
                    {
                        Patient = p,
                        LastDate = dates.Max(),
                        UndoneAnalysisCount = own.Count(x => !x.IsFinished),
                        UnprintAnalysisCount = own.Count(x => !x.IsPrinted),
                        UnemailAnalysisCount = own.Count(x => x.LastTimeSent == null),
                        AllAnalysisCount = own.Count,
                    };
                }).ToList(),
            };
        }

        private List<PriceListTodayItemDto> TodayPriceList(GetTodayPriceListRequest r)
        {
            var today = Joined().Where(x => x.Research.PatientId == r.PatientId
                && x.Research.CreationDate.Date == DateTime.Today).ToList();
            return priceList.Where(x => x.AffiliateId == r.AffiliateId)
                .Select(item => new PriceListTodayItemDto
                {
                    PriceListItem = item,
                    TodayCount = today.Count(x => x.Analysis.PriceListItem?.Id == item.Id),
                }).ToList();
        }

        private List<JournalDto> TodayJournal(Guid affiliateId)
            => Joined().Where(x => x.Research.AffiliateId == affiliateId && x.Research.CreationDate.Date == DateTime.Today)
                .OrderBy(x => x.Research.CreationDate)
                .Select(x => new JournalDto
                {
                    CreationDate = x.Research.CreationDate,
                    PatientName = PatientName(x.Research.PatientId),
                    AnalysisName = x.Analysis.PriceListItem?.Name,
                    Cost = x.Analysis.PriceListItem?.Cost ?? 0,
                    IsFree = x.Analysis.IsFree,
                }).ToList();

        private GetExtractBooksResponse Books() => new GetExtractBooksResponse
        {
            Affiliates = affiliates.ConvertAll(x => new BookItemDto { Id = x.Id, Name = x.Name }),
            Doctors = doctors.ConvertAll(x => new BookItemDto { Id = x.Id, Name = FullName(x.LastName, x.FirstName, x.Patronymic) }),
            Executors = Executors().Select(x => new BookItemDto { Id = x.Id, Name = FullName(x.LastName, x.FirstName, x.Patronymic) }).ToList(),
            PriceListItems = priceList.ConvertAll(x => new BookItemDto { Id = x.Id, Name = x.Name }),
        };

        private GetExtractResponse Extract(GetExtractRequest r)
        {
            bool InPeriod(DateTime date) => date.Date >= r.From.Date && date.Date <= r.To.Date;
            bool Fits(Guid filter, Guid? value) => filter == Guid.Empty || filter == value;

            return new GetExtractResponse
            {
                Items = Joined().Where(x => InPeriod(x.Research.CreationDate)
                        && Fits(r.AffiliateId, x.Research.AffiliateId) && Fits(r.DoctorId, x.Research.DoctorId)
                        && Fits(r.ExecutorId, x.Analysis.ExecutorId) && Fits(r.PriceListItemId, x.Analysis.PriceListItem?.Id))
                    .Select(x => x.Analysis)
                    .GroupBy(x => x.PriceListItem?.Id)
                    .Select(g => new ExtractItem
                    {
                        AnalysisName = g.First().PriceListItem?.Name,
                        Count = g.Count(),
                        FreeCount = g.Count(x => x.IsFree),
                        Cost = g.Where(x => !x.IsFree).Sum(x => x.PriceListItem?.Cost ?? 0),
                    })
                    .OrderBy(x => x.AnalysisName).ToList(),
                NewCardCount = patientCreated.Values.Count(InPeriod),
            };
        }

        private void Seed()
        {
            var main = new AffiliateDto { Id = Guid.Parse("cb9ff5fb-df6d-4fc6-816a-82554280a8f2"), Name = "TelbeLix" };
            affiliates.Add(main);
            affiliates.Add(new AffiliateDto { Id = Guid.NewGuid(), Name = "Филиал на Садовой" });

            // Login and password of each: the role's name in lower case; password = login + "123".
            var staff = new[]
            {
                (Role.Registry, "Иванова", "Мария", "Петровна"),
                (Role.Analyst, "Смирнова", "Ольга", "Игоревна"),
                (Role.Admin, "Кузнецов", "Андрей", "Сергеевич"),
                (Role.SuperAdmin, "Соколов", "Дмитрий", "Николаевич"),
            };
            foreach (var (role, last, first, patronymic) in staff)
            {
                var login = role.ToString().ToLowerInvariant();
                users.Add(new UserDto
                {
                    Id = Guid.NewGuid(), LastName = last, FirstName = first, Patronymic = patronymic,
                    Login = login, Password = EncryptionHelper.EncryptSha512(login + "123"),
                    Role = role, AffiliateId = main.Id,
                });
            }

            doctors.Add(new DoctorDto { Id = Guid.NewGuid(), LastName = "Петров", FirstName = "Игорь", Patronymic = "Васильевич" });
            doctors.Add(new DoctorDto { Id = Guid.NewGuid(), LastName = "Орлова", FirstName = "Елена", Patronymic = "Андреевна" });
            diagnoses.Add(new DiagnosisDto { Id = Guid.NewGuid(), Name = "Бесплодие мужское" });
            diagnoses.Add(new DiagnosisDto { Id = Guid.NewGuid(), Name = "Хронический простатит" });

            var items = new[]
            {
                (AnalysisType.Hiv, "Антитела к ВИЧ 1/2", 450m),
                (AnalysisType.Main, "Общий анализ крови", 350m),
                (AnalysisType.Spermogramma, "Спермограмма", 1200m),
                (AnalysisType.Spermogramma, "Спермограмма (строгие критерии Крюгера)", 1800m),
                (AnalysisType.Additional, "MAR-тест", 900m),
                (AnalysisType.Tpha, "ТПГА", 400m),
                (AnalysisType.Tsh, "ТТГ", 500m),
                (AnalysisType.Rw, "Реакция Вассермана", 300m),
                (AnalysisType.Rpr, "RPR-тест", 350m),
                (AnalysisType.Urinalysis, "Общий анализ мочи", 300m),
                (AnalysisType.Coprogram, "Копрограмма", 450m),
                (AnalysisType.Pssa, "ПСА общий", 600m),
                (AnalysisType.General, "Биохимический анализ крови", 800m),
            };
            foreach (var affiliate in affiliates)
            {
                var extra = affiliate == main ? 0m : 50m;
                foreach (var (type, name, cost) in items)
                {
                    priceList.Add(new PriceListItemDto
                    {
                        Id = Guid.NewGuid(), Name = name, AnalysisType = type, Cost = cost + extra, AffiliateId = affiliate.Id,
                    });
                }
            }
        }
    }
}
