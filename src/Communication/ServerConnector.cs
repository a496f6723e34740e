/*
 * Wraps every server call the client makes in static methods over one shared JsonServiceClient.
 * Each method builds a request object, sends it with Get, Post or Delete, and maps DTOs to and
 * from UI models with TinyMapper. The client is created lazily from App.ServerUrl on first use,
 * and ResetClient discards it so that the next call builds a new one. Several save methods write
 * server-assigned Ids back into the models passed in, so callers can keep using the same objects
 * after saving.
 */
using System;
using Nelibur.ObjectMapper;
using Nelibur.ServiceModel.Clients;
using System.Collections.Generic;
using System.Linq;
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
using WinUI.Models;
using WinUI.Models.EntityData;
using WinUI.ViewModel;

namespace WinUI.Communication
{
    public static class ServerConnector
    {
        /// <summary>
        /// A Lazy's value cannot be recreated, so ResetClient replaces this whole field to force a
        /// new client.
        /// </summary>
        private static Lazy<JsonServiceClient> lazyClient = CreateClient();

        private static JsonServiceClient Client => lazyClient.Value;

        /// <summary>
        /// App.ServerUrl is read inside the factory, so its value is taken when Client is first
        /// accessed after creation or reset, not when CreateClient runs.
        /// </summary>
        private static Lazy<JsonServiceClient> CreateClient()
            => new Lazy<JsonServiceClient>(() => new JsonServiceClient(App.ServerUrl));

        /// <summary>
        /// Call this after the server address changes: later calls read App.ServerUrl again when
        /// they first touch Client.
        /// </summary>
        public static void ResetClient() => lazyClient = CreateClient();

        public static AnalysisFinishedResponse AddOrUpdateAnalysis(AnalysisModel model)
        {
            // After sending, the server-assigned Id and price list item are copied into the
            // caller's model, so the argument is changed as well as the full response being
            // returned.
            var response = Client.Post<AnalysisFinishedResponse>(new AddOrUpdateAnalysisRequest
            {
                Dto = TinyMapper.Map<AnalysisDto>(model)
            });
            model.Id = response.Analysis.Id;
            model.PriceListItem = TinyMapper.Map<PriceListModel>(response.Analysis.PriceListItem);
            return response;
        }

        public static PatientModel AddOrUpdatePatient(PatientModel model)
        {
            // Unlike the analysis and research saves, this leaves the passed model untouched and
            // returns a new model mapped from the server's DTO.
            var response = Client.Post<PatientDto>(new AddOrUpdatePatientRequest
            {
                Dto = TinyMapper.Map<PatientDto>(model)
            });
            return TinyMapper.Map<PatientModel>(response);
        }

        public static void AddOrUpdateResearch(ResearchModel model)
        {
            // Only the Id of the saved research is read from the response and written into the
            // caller's model.
            var response = Client.Post<DtoBase>(new AddOrUpdateResearchRequest
            {
                Dto = TinyMapper.Map<ResearchDto>(model)
            });
            model.Id = response.Id;
        }

        /// <summary>
        /// Each GetAll method maps every returned DTO to its UI model with ConvertAll, which gives
        /// a new list of the same length.
        /// </summary>
        public static List<AffiliateModel> GetAllAffiliates()
            => Client.Get<List<AffiliateDto>>(new GetAllAffiliatesRequest())
                .ConvertAll(TinyMapper.Map<AffiliateModel>);

        public static List<DiagnosisModel> GetAllDiagnoses()
            => Client.Get<List<DiagnosisDto>>(new GetAllDiagnosesRequest())
                .ConvertAll(TinyMapper.Map<DiagnosisModel>);

        public static List<DoctorModel> GetAllDoctors()
            => Client.Get<List<DoctorDto>>(new GetAllDoctorsRequest())
                .ConvertAll(TinyMapper.Map<DoctorModel>);

        public static List<UserModel> GetAllExecutors()
            => Client.Get<List<UserDto>>(new GetAllExecutorsRequest())
                .ConvertAll(TinyMapper.Map<UserModel>);

        public static List<UserModel> GetAllUsers()
            => Client.Get<List<UserDto>>(new GetAllUsersRequest())
                .ConvertAll(TinyMapper.Map<UserModel>);

        public static List<AnalysisModel> GetAnalysesByPatientId(Guid patientId)
            => Client.Get<List<AnalysisDto>>(new GetAnalysesByPatientRequest { PatientId = patientId })
                .ConvertAll(TinyMapper.Map<AnalysisModel>);

        public static GetExtractResponse GetExtract(GetExtractRequest request)
            => Client.Get<GetExtractResponse>(request);

        public static GetExtractBooksResponse GetExtractBooks()
            => Client.Get<GetExtractBooksResponse>(new GetExtractBooksRequest());

        public static PatientModel GetPatientById(Guid id)
            => TinyMapper.Map<PatientModel>(Client.Get<PatientDto>(new GetPatientRequest { Id = id }));

        public static List<PriceListModel> GetPriceList()
            => Client.Get<List<PriceListItemDto>>(new GetPriceListRequest())
                .ConvertAll(TinyMapper.Map<PriceListModel>);

        /// <summary>
        /// The journal and today's price list use App.CurrentAffiliateId as it is at call time and
        /// return DTOs without mapping them.
        /// </summary>
        public static List<JournalDto> GetTodayJournal()
            => Client.Get<List<JournalDto>>(new GetTodayJournalRequest { AffiliateId = App.CurrentAffiliateId });

        public static List<PriceListTodayItemDto> GetTodayPriceList(Guid patientId)
            => Client.Get<List<PriceListTodayItemDto>>(new GetTodayPriceListRequest { PatientId = patientId, AffiliateId = App.CurrentAffiliateId });

        public static UserModel GetUserById(Guid id)
            => TinyMapper.Map<UserModel>(Client.Get<UserDto>(new GetUserRequest { Id = id }));

        public static UserLoginResult LoginUser(string login, string pass)
        {
            // The password is not sent as given: PasswordHash carries the result of
            // EncryptionHelper.EncryptSha512 applied to it.
            var request = new UserLoginRequest
            {
                Login = login,
                PasswordHash = EncryptionHelper.EncryptSha512(pass)
            };
            return Client.Post<UserLoginResult>(request);
        }

        public static void RemoveAnalysis(Guid analysisId)
            => Client.Delete(new RemoveAnalysisRequest { Id = analysisId });

        public static void RemoveDiagnosis(Guid diagnosisId)
            => Client.Delete(new RemoveDiagnosisRequest { Id = diagnosisId });

        public static void RemoveDoctor(Guid doctorId)
            => Client.Delete(new RemoveDoctorRequest { Id = doctorId });

        public static void RemovePatient(Guid patientId)
            => Client.Delete(new RemovePatientRequest { Id = patientId });

        public static void RemovePriceListItem(Guid itemId)
            => Client.Delete(new RemovePriceListItemRequest { Id = itemId });

        public static void RemoveUser(Guid userId)
            => Client.Delete(new RemoveUserRequest { Id = userId });

        public static List<PatientListItemViewModel> SearchPatients(PatientViewModel model)
        {
            // An empty search returns a new empty list without contacting the server.
            if (model.IsEmpty)
                return Enumerable.Empty<PatientListItemViewModel>().ToList();
            var request = TinyMapper.Map<SearchPatientsRequest>(model);
            var response = Client.Get<SearchPatientsResponse>(request);

            // Builds one list item per result, mapping the patient and copying the date and
            // analysis counters unchanged.
            return response.Items.ConvertAll(item => new PatientListItemViewModel
            {
                Patient = TinyMapper.Map<PatientModel>(item.Patient),
                LastDate = item.LastDate,
                UndoneAnalysisCount = item.UndoneAnalysisCount,
                UnprintAnalysisCount = item.UnprintAnalysisCount,
                UnemailAnalysisCount = item.UnemailAnalysisCount,
                AllAnalysisCount = item.AllAnalysisCount,
            });
        }

        /// <summary>
        /// Sends all diagnoses in one request and then copies the Ids back by position. The
        /// response must hold at least as many items as models, in the same order; otherwise
        /// indexing throws ArgumentOutOfRangeException. New items receive their server Ids this
        /// way.
        /// </summary>
        public static void UpdateDiagnoses(List<DiagnosisModel> models)
        {
            var request = new UpdateDiagnosesRequest
            {
                Items = models.ConvertAll(TinyMapper.Map<DiagnosisDto>),
            };

            var response = Client.Post<List<DiagnosisDto>>(request);

            for (int i = 0; i < models.Count; i++)
                models[i].Id = response[i].Id;
        }

        /// <summary>
        /// Uses the same positional Id write-back as UpdateDiagnoses, here for doctors.
        /// </summary>
        public static void UpdateDoctors(List<DoctorModel> models)
        {
            var request = new UpdateDoctorsRequest
            {
                Items = models.ConvertAll(TinyMapper.Map<DoctorDto>),
            };

            var response = Client.Post<List<DoctorDto>>(request);

            for (int i = 0; i < models.Count; i++)
                models[i].Id = response[i].Id;
        }

        /// <summary>
        /// Uses the same positional Id write-back as UpdateDiagnoses, here for price list items.
        /// </summary>
        public static void UpdatePriceList(List<PriceListModel> models)
        {
            var request = new UpdatePriceListRequest
            {
                Items = models.ConvertAll(TinyMapper.Map<PriceListItemDto>),
            };

            var response = Client.Post<List<PriceListItemDto>>(request);

            for (int i = 0; i < models.Count; i++)
                models[i].Id = response[i].Id;
        }

        /// <summary>
        /// Saves the users with the same positional Id write-back, then maps the updated models to
        /// UserLoginModel, so the returned items carry the server Ids.
        /// </summary>
        public static List<UserLoginModel> UpdateUsers(List<UserModel> models)
        {
            var request = new UpdateUsersRequest
            {
                Items = models.ConvertAll(TinyMapper.Map<UserDto>),
            };

            var response = Client.Post<List<UserDto>>(request);

            for (int i = 0; i < models.Count; i++)
                models[i].Id = response[i].Id;

            return models.ConvertAll(TinyMapper.Map<UserLoginModel>);
        }
    }
}
