/*
 * Manages vehicle service job cards: reading them, saving new or edited cards with their line
 * items, soft-deleting them, and listing or searching them for screens and prints. A save trims
 * the incoming view model and keeps only line items that have a description. It then validates,
 * recomputes amounts from quantity and rate, and writes the card and items through the job card
 * repository. Each save also passes the customer details and each item's description and rate to
 * the customer and item services. Edits and deletes never remove rows; they soft-delete them, and
 * list rows look up the customer's next service date for each card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vech_API.Models;
using Vech_API.Repositories;
using Vech_API.ViewModels;

namespace Vech_API.Services
{
    public class JobCardService : IJobCardService
    {
        /// <summary>
        /// The repository holds job cards and their line items. The customer and item services
        /// receive data copied from saved cards and supply the customer's next service date.
        /// </summary>
        private readonly IJobCardRepository _jobCardRepository;
        private readonly ICustomerService _customerService;
        private readonly IItemService _itemService;

        public JobCardService(
            IJobCardRepository jobCardRepository,
            ICustomerService customerService,
            IItemService itemService)
        {
            _jobCardRepository = jobCardRepository;
            _customerService = customerService;
            _itemService = itemService;
        }

        public IEnumerable<JobCard> GetAll()
        {
            return _jobCardRepository.GetAllActive();
        }

        public JobCard GetById(int jobCardId)
        {
            return _jobCardRepository.GetByIdWithLineItems(jobCardId);
        }

        /// <summary>
        /// Builds the edit form model, or returns null when no card has that id. NextService and
        /// NextServiceDate both come from the customer matched by the card's name and mobile, not
        /// from the card, so both are null when no such customer exists. Only line items with
        /// RowStatus 1 are shown, and a null collection yields an empty list.
        /// </summary>
        public JobCardViewModel GetForEdit(int jobCardId)
        {
            JobCard entity = _jobCardRepository.GetByIdWithLineItems(jobCardId);
            if (entity == null)
            {
                return null;
            }

            return new JobCardViewModel
            {
                JobCardId = entity.JobCardId,
                JobCardNo = entity.JobCardNo,
                JobDateTime = entity.JobDateTime,
                DeliveryTime = entity.DeliveryTime,
                NextService = GetCustomerNextServiceDate(entity.CustomerName, entity.MobileNumber),
                NextServiceDate = GetCustomerNextServiceDate(entity.CustomerName, entity.MobileNumber),
                Notes = entity.Notes,
                CustomerName = entity.CustomerName,
                MobileNumber = entity.MobileNumber,
                Address = entity.Address,
                ModelName = entity.ModelName,
                Color = entity.Color,
                RegNo = entity.RegNo,
                FrameNo = entity.FrameNo,
                EngineNo = entity.EngineNo,
                KmsCovered = entity.KmsCovered,
                ServiceTypeId = entity.ServiceTypeId,
                ServiceTypeName = entity.ServiceTypeName,
                TotalAmount = entity.TotalAmount,
                PaidAmount = entity.PaidAmount,
                BalanceAmount = entity.BalanceAmount,
                PaymentMode = entity.PaymentMode,
                PaymentDate = entity.PaymentDate,
                TransactionNo = entity.TransactionNo,
                CreatedBy = entity.CreatedBy,
                CreatedByRole = entity.CreatedByRole,
                ModifiedBy = entity.ModifiedBy,
                ModifiedByRole = entity.ModifiedByRole,
                LineItems = entity.LineItems == null
                    ? new List<JobCardLineItemViewModel>()
                    : entity.LineItems
                        .Where(x => x.RowStatus == 1)
                        .Select(x => new JobCardLineItemViewModel
                        {
                            JobCardLineItemId = x.JobCardLineItemId,
                            Description = x.Description,
                            Quantity = x.Quantity,
                            Rate = x.Rate,
                            Amount = x.Amount
                        })
                        .ToList()
            };
        }

        /// <summary>
        /// The number is "JC-", the current local date as yyyyMMdd, a hyphen, and the repository's
        /// next sequence padded to at least four digits. Sequence 7 gives "0007", while 12345 stays
        /// "12345", because the format pads but never truncates.
        /// </summary>
        public string GenerateJobCardNo()
        {
            return "JC-" + DateTime.Now.ToString("yyyyMMdd") + "-" + _jobCardRepository.GetNextJobCardSequence().ToString("0000");
        }

        /// <summary>
        /// Saves with an empty user name and role, so a new card's CreatedBy, CreatedByRole,
        /// ModifiedBy and ModifiedByRole are stored as empty strings.
        /// </summary>
        public bool Save(JobCardViewModel model, out string message)
        {
            return Save(model, string.Empty, string.Empty, out message);
        }

        /// <summary>
        /// Any rejection returns false with a user-facing message, and nothing reaches the
        /// repository before every check has passed. A JobCardId of 0 or less inserts a new card;
        /// otherwise the existing card is overwritten. In both cases the stored active line items
        /// are exactly the valid items of this request.
        /// </summary>
        public bool Save(JobCardViewModel model, string currentUserName, string currentUserRole, out string message)
        {
            message = string.Empty;

            if (model == null)
            {
                message = "Invalid Job Card details.";
                return false;
            }

            Normalize(model);

            // The form can send the date in either property. NextService wins, and NextServiceDate
            // is used only when NextService is empty.
            if (!model.NextService.HasValue)
            {
                if (model.NextServiceDate.HasValue)
                {
                    model.NextService = model.NextServiceDate;
                }
            }

            // Validation and amounts work on these trimmed copies, so rows without a description
            // are dropped silently rather than failing validation.
            List<JobCardLineItemViewModel> validItems = GetValidLineItems(model.LineItems);

            if (!Validate(model, validItems, out message))
            {
                return false;
            }

            // The default comes before the master save because SaveReusableMasters passes
            // NextService to the customer service.
            ApplyNextServiceDefault(model);
            // This runs before the paid check because TotalAmount is rebuilt from the items here.
            // With items 2 x 150 and 1 x 100 the total is 400. Paid 250 leaves a balance of 150,
            // while paid 500 is rejected below.
            CalculateAmounts(model, validItems);

            if (model.PaidAmount > model.TotalAmount)
            {
                message = "Paid Amount should not be greater than Total Amount.";
                return false;
            }

            if (model.JobCardId <= 0)
            {
                // ToEntity copies the model's JobCardNo onto a new entity, so it is replaced right
                // after with a freshly generated number.
                JobCard entity = ToEntity(model);
                entity.JobCardNo = GenerateJobCardNo();
                entity.InsertedDate = DateTime.Now;
                entity.CreatedBy = (currentUserName ?? string.Empty).Trim();
                entity.CreatedByRole = (currentUserRole ?? string.Empty).Trim();
                entity.ModifiedBy = (currentUserName ?? string.Empty).Trim();
                entity.ModifiedByRole = (currentUserRole ?? string.Empty).Trim();
                entity.RowStatus = 1;

                // The card is saved before its line items are inserted, and entity.JobCardId is
                // read only after this call to link the items to it.
                _jobCardRepository.Insert(entity);
                _jobCardRepository.Save();

                // Copies the new id and number back so the caller can show the saved card.
                model.JobCardId = entity.JobCardId;
                model.JobCardNo = entity.JobCardNo;

                SaveLineItems(entity.JobCardId, validItems);
                SaveReusableMasters(model, validItems);

                _jobCardRepository.Save();
                message = "Job Card saved successfully.";
                return true;
            }

            // An id that matches no card is rejected rather than inserted as a new card.
            JobCard existingJobCard = _jobCardRepository.GetById(model.JobCardId);
            if (existingJobCard == null)
            {
                message = "Invalid Job Card selected.";
                return false;
            }

            // Only content fields are overwritten. JobCardNo keeps its stored value unless that
            // value is blank, and CreatedBy, CreatedByRole and InsertedDate are left as stored.
            // RowStatus is set back to 1 even if the card had been deleted.
            ToEntity(model, existingJobCard);
            model.JobCardNo = existingJobCard.JobCardNo;
            existingJobCard.ModifiedBy = (currentUserName ?? string.Empty).Trim();
            existingJobCard.ModifiedByRole = (currentUserRole ?? string.Empty).Trim();
            existingJobCard.UpdatedDate = DateTime.Now;
            existingJobCard.RowStatus = 1;

            _jobCardRepository.Update(existingJobCard);
            // Edits replace the items rather than patch them: every active row is soft-deleted and
            // the current valid items are inserted as new rows. As a result, line item ids change
            // on every update.
            _jobCardRepository.SoftDeleteActiveLineItems(existingJobCard.JobCardId);

            SaveLineItems(existingJobCard.JobCardId, validItems);
            SaveReusableMasters(model, validItems);

            _jobCardRepository.Save();
            message = "Job Card updated successfully.";
            return true;
        }

        /// <summary>
        /// Soft-deletes the card by setting RowStatus to 0 and stamping the update time, then
        /// soft-deletes its active line items before a single Save. Customer and item data already
        /// passed on from the card is not touched.
        /// </summary>
        public bool Delete(int jobCardId, out string message)
        {
            JobCard entity = _jobCardRepository.GetById(jobCardId);
            if (entity == null)
            {
                message = "Invalid Job Card selected.";
                return false;
            }

            entity.RowStatus = 0;
            entity.UpdatedDate = DateTime.Now;

            _jobCardRepository.Update(entity);
            _jobCardRepository.SoftDeleteActiveLineItems(jobCardId);
            _jobCardRepository.Save();

            message = "Job Card deleted successfully.";
            return true;
        }

        /// <summary>
        /// Both inputs are trimmed. When both are blank, an empty list is returned without calling
        /// the repository.
        /// </summary>
        public IEnumerable<JobCardListViewModel> SearchJobCards(string mobileNumber, string vehicleNumber)
        {
            string mobile = (mobileNumber ?? string.Empty).Trim();
            string regNo = (vehicleNumber ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(mobile) && string.IsNullOrWhiteSpace(regNo))
            {
                return new List<JobCardListViewModel>();
            }

            return _jobCardRepository
                .SearchJobCards(mobile, regNo)
                .Select(MapToListViewModel)
                .ToList();
        }

        /// <summary>
        /// Fetches up to 30 matches and drops blank numbers. It then groups by the trimmed number,
        /// keeps the newest card per number (by JobDateTime, then JobCardId) and returns at most
        /// 10. Groups keep the order in which their numbers first appear in the repository result,
        /// so three cards for one number collapse to the latest of them.
        /// </summary>
        public IEnumerable<JobCardListViewModel> GetMobileNumberSuggestions(string term)
        {
            string search = (term ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(search))
            {
                return new List<JobCardListViewModel>();
            }

            return _jobCardRepository
                .GetMobileNumberSuggestions(search, 30)
                .Where(x => !string.IsNullOrWhiteSpace(x.MobileNumber))
                .GroupBy(x => x.MobileNumber.Trim())
                .Select(x => x
                    .OrderByDescending(y => y.JobDateTime)
                    .ThenByDescending(y => y.JobCardId)
                    .FirstOrDefault())
                .Where(x => x != null)
                .Take(10)
                .Select(MapToListViewModel)
                .ToList();
        }

        /// <summary>
        /// Follows the same steps as the mobile suggestions, but the grouping key is also
        /// upper-cased, so "ab12" and "AB12 " count as one vehicle. The RegNo shown is the newest
        /// card's value as stored.
        /// </summary>
        public IEnumerable<JobCardListViewModel> GetVehicleNumberSuggestions(string term)
        {
            string search = (term ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(search))
            {
                return new List<JobCardListViewModel>();
            }

            return _jobCardRepository
                .GetVehicleNumberSuggestions(search, 30)
                .Where(x => !string.IsNullOrWhiteSpace(x.RegNo))
                .GroupBy(x => x.RegNo.Trim().ToUpper())
                .Select(x => x
                    .OrderByDescending(y => y.JobDateTime)
                    .ThenByDescending(y => y.JobCardId)
                    .FirstOrDefault())
                .Where(x => x != null)
                .Take(10)
                .Select(MapToListViewModel)
                .ToList();
        }
        /// <summary>
        /// Passes today's midnight and the next midnight, so the range covers the whole current
        /// local day.
        /// </summary>
        public IEnumerable<JobCardListViewModel> GetTodayJobCards()
        {
            DateTime fromDate = DateTime.Today;
            DateTime toDate = fromDate.AddDays(1);

            return _jobCardRepository.GetJobCardsByDateRange(fromDate, toDate)
                .Select(MapToListViewModel)
                .ToList();
        }

        /// <summary>
        /// Both ends are cut to whole days, and the end moves one day forward so that toDate is
        /// included. Day 10 to day 12 becomes day 10 00:00 to day 13 00:00. If toDate is before
        /// fromDate, only fromDate's day is used: day 12 to day 10 gives day 12 to day 13.
        /// </summary>
        public IEnumerable<JobCardListViewModel> GetJobCardsByDateRange(DateTime fromDate, DateTime toDate)
        {
            DateTime fromValue = fromDate.Date;
            DateTime toValue = toDate.Date.AddDays(1);

            if (toValue <= fromValue)
            {
                toValue = fromValue.AddDays(1);
            }

            return _jobCardRepository.GetJobCardsByDateRange(fromValue, toValue)
                .Select(MapToListViewModel)
                .ToList();
        }

        /// <summary>
        /// Returns null when no card has that id. Otherwise it wraps the card from
        /// GetJobCardWithDetails, unchanged, together with the shop details the caller supplies.
        /// </summary>
        public JobCardVehiclePrintViewModel GetJobCardVehiclePrintDetails(
            int jobCardId,
            ShopDetails shopDetails)
        {
            JobCard jobCard = _jobCardRepository.GetJobCardWithDetails(jobCardId);

            if (jobCard == null)
            {
                return null;
            }

            return new JobCardVehiclePrintViewModel
            {
                ShopDetails = shopDetails,
                JobCard = jobCard
            };
        }

        /// <summary>
        /// Finds the customer by the name and mobile stored on the card, and gives null when no
        /// customer matches.
        /// </summary>
        private DateTime? GetCustomerNextServiceDate(string customerName, string mobileNumber)
        {
            Customer customer = _customerService.GetByNameAndMobile(customerName, mobileNumber);
            return customer == null ? (DateTime?)null : customer.NextServiceDate;
        }
        /// <summary>
        /// Each mapped card triggers two customer lookups, one for each next service property, so
        /// the list size drives the number of customer service calls.
        /// </summary>
        private JobCardListViewModel MapToListViewModel(JobCard jobCard)
        {
            return new JobCardListViewModel
            {
                JobCardId = jobCard.JobCardId,
                JobCardNo = jobCard.JobCardNo,
                JobDateTime = jobCard.JobDateTime,
                DeliveryTime = jobCard.DeliveryTime,
                NextService = GetCustomerNextServiceDate(jobCard.CustomerName, jobCard.MobileNumber),
                NextServiceDate = GetCustomerNextServiceDate(jobCard.CustomerName, jobCard.MobileNumber),
                Notes = jobCard.Notes,
                CustomerName = jobCard.CustomerName,
                MobileNumber = jobCard.MobileNumber,
                RegNo = jobCard.RegNo,
                ModelName = jobCard.ModelName,
                ServiceTypeName = jobCard.ServiceTypeName,
                TotalAmount = jobCard.TotalAmount,
                PaidAmount = jobCard.PaidAmount,
                BalanceAmount = jobCard.BalanceAmount,
                PaymentMode = jobCard.PaymentMode,
                CreatedBy = jobCard.CreatedBy,
                CreatedByRole = jobCard.CreatedByRole,
                ModifiedBy = jobCard.ModifiedBy,
                ModifiedByRole = jobCard.ModifiedByRole
            };
        }

        /// <summary>
        /// Turns nulls into empty strings and trims, so neither validation nor stored values see
        /// null or padded text in these fields. Notes is left as sent.
        /// </summary>
        private static void Normalize(JobCardViewModel model)
        {
            model.CustomerName = (model.CustomerName ?? string.Empty).Trim();
            model.MobileNumber = (model.MobileNumber ?? string.Empty).Trim();
            model.Address = (model.Address ?? string.Empty).Trim();
            model.ModelName = (model.ModelName ?? string.Empty).Trim();
            model.Color = (model.Color ?? string.Empty).Trim();
            model.RegNo = (model.RegNo ?? string.Empty).Trim();
            model.FrameNo = (model.FrameNo ?? string.Empty).Trim();
            model.EngineNo = (model.EngineNo ?? string.Empty).Trim();
            model.ServiceTypeName = (model.ServiceTypeName ?? string.Empty).Trim();
            model.PaymentMode = (model.PaymentMode ?? string.Empty).Trim();
            model.TransactionNo = (model.TransactionNo ?? string.Empty).Trim();
        }

        /// <summary>
        /// Skips null rows and rows with a blank description. It returns new objects with a trimmed
        /// description, so later changes to Amount do not touch the caller's items.
        /// </summary>
        private static List<JobCardLineItemViewModel> GetValidLineItems(IEnumerable<JobCardLineItemViewModel> lineItems)
        {
            if (lineItems == null)
            {
                return new List<JobCardLineItemViewModel>();
            }

            return lineItems
                .Where(x => x != null && !string.IsNullOrWhiteSpace(x.Description))
                .Select(x => new JobCardLineItemViewModel
                {
                    Description = (x.Description ?? string.Empty).Trim(),
                    Quantity = x.Quantity,
                    Rate = x.Rate,
                    Amount = x.Amount
                })
                .ToList();
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure sets the message. A JobDateTime left
        /// at its default counts as missing. A quantity of 0 fails, but a rate of 0 passes and
        /// gives an amount of 0. PaymentMode may be empty; otherwise it must be Cash or UPI in any
        /// letter case.
        /// </summary>
        private static bool Validate(
            JobCardViewModel model,
            List<JobCardLineItemViewModel> validItems,
            out string message)
        {
            if (model.JobDateTime == DateTime.MinValue)
            {
                message = "Job Date Time is required.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(model.CustomerName))
            {
                message = "Customer Name is required.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(model.MobileNumber))
            {
                message = "Mobile Number is required.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(model.RegNo))
            {
                message = "Reg No is required.";
                return false;
            }

            if (!validItems.Any())
            {
                message = "At least one valid line item is required.";
                return false;
            }

            if (validItems.Any(x => string.IsNullOrWhiteSpace(x.Description)))
            {
                message = "Description / Work Details is required.";
                return false;
            }

            if (validItems.Any(x => x.Quantity <= 0))
            {
                message = "Quantity should be greater than 0.";
                return false;
            }

            if (validItems.Any(x => x.Rate < 0))
            {
                message = "Rate should be 0 or greater.";
                return false;
            }

            if (!string.IsNullOrWhiteSpace(model.PaymentMode) &&
                !model.PaymentMode.Equals("Cash", StringComparison.OrdinalIgnoreCase) &&
                !model.PaymentMode.Equals("UPI", StringComparison.OrdinalIgnoreCase))
            {
                message = "Payment Mode should be Cash or UPI.";
                return false;
            }

            if (model.PaidAmount < 0)
            {
                message = "Paid Amount should be 0 or greater.";
                return false;
            }

            message = string.Empty;
            return true;
        }

        /// <summary>
        /// Only new cards get a default, two months from today; an edit with no date keeps it
        /// empty. AddMonths keeps the day number, or moves to the month's last day when that day
        /// does not exist.
        /// </summary>
        private static void ApplyNextServiceDefault(JobCardViewModel model)
        {
            if (model.JobCardId <= 0)
            {
                if (!model.NextService.HasValue)
                {
                    model.NextService = DateTime.Today.AddMonths(2);
                }
            }
        }

        /// <summary>
        /// Any Amount sent by the client is overwritten with Quantity times Rate. BalanceAmount
        /// goes negative only when PaidAmount exceeds TotalAmount, which Save rejects after this
        /// call.
        /// </summary>
        private static void CalculateAmounts(
            JobCardViewModel model,
            List<JobCardLineItemViewModel> validItems)
        {
            foreach (JobCardLineItemViewModel item in validItems)
            {
                item.Amount = item.Quantity * item.Rate;
            }

            model.TotalAmount = validItems.Sum(x => x.Amount);
            model.BalanceAmount = model.TotalAmount - model.PaidAmount;
        }

        /// <summary>
        /// With no existing card, a new entity is filled; with one, that card is updated in place
        /// and returned. The id, audit fields, inserted and updated dates, and RowStatus are not
        /// set here, so callers set them.
        /// </summary>
        private static JobCard ToEntity(JobCardViewModel model, JobCard existingJobCard = null)
        {
            JobCard entity = existingJobCard ?? new JobCard();

            entity.JobCardNo = string.IsNullOrWhiteSpace(entity.JobCardNo)
                ? model.JobCardNo
                : entity.JobCardNo;

            entity.JobDateTime = model.JobDateTime;
            entity.DeliveryTime = model.DeliveryTime;
            entity.Notes = model.Notes;
            entity.CustomerName = model.CustomerName;
            entity.MobileNumber = model.MobileNumber;
            entity.Address = model.Address;
            entity.ModelName = model.ModelName;
            entity.Color = model.Color;
            entity.RegNo = model.RegNo;
            entity.FrameNo = model.FrameNo;
            entity.EngineNo = model.EngineNo;
            entity.KmsCovered = model.KmsCovered;
            entity.ServiceTypeId = model.ServiceTypeId;
            entity.ServiceTypeName = model.ServiceTypeName;
            entity.TotalAmount = model.TotalAmount;
            entity.PaidAmount = model.PaidAmount;
            entity.BalanceAmount = model.BalanceAmount;
            entity.PaymentMode = model.PaymentMode;
            entity.PaymentDate = model.PaymentDate;
            entity.TransactionNo = model.TransactionNo;

            return entity;
        }

        /// <summary>
        /// Each item becomes a new row with RowStatus 1 and the current time. The caller calls Save
        /// afterwards.
        /// </summary>
        private void SaveLineItems(int jobCardId, List<JobCardLineItemViewModel> validItems)
        {
            foreach (JobCardLineItemViewModel item in validItems)
            {
                _jobCardRepository.InsertLineItem(new JobCardLineItem
                {
                    JobCardId = jobCardId,
                    Description = item.Description,
                    Quantity = item.Quantity,
                    Rate = item.Rate,
                    Amount = item.Amount,
                    InsertedDate = DateTime.Now,
                    RowStatus = 1
                });
            }
        }

        /// <summary>
        /// Runs on both insert and update. It passes the customer's name, mobile, address and next
        /// service date, then each item's description and rate, so edits also send this data to
        /// both services.
        /// </summary>
        private void SaveReusableMasters(JobCardViewModel model, List<JobCardLineItemViewModel> validItems)
        {
            _customerService.SaveFromJobCard(
                model.CustomerName,
                model.MobileNumber,
                model.Address,
                model.NextService);

            foreach (JobCardLineItemViewModel item in validItems)
            {
                _itemService.SaveFromJobCard(item.Description, item.Rate);
            }
        }
    }
}
