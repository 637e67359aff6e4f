/*
 * Loads the drawings of one project or one job as CoDrawingInfo rows. Each public factory packs
 * its id into a private Criteria and hands it to the CSLA data portal, which calls
 * DataPortal_Fetch. That query pairs each drawing with its job, filters and sorts the rows, and
 * turns every DTO into a child through FetchChild. Contains and GetCoDrawingInfo then search the
 * loaded rows in memory.
 */
using Csla;
using Csla.Data.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Business.Csla;
using Dravidor.Cooperative.DalEf;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class CoDrawingList : SelectableReadOnlyListBase<CoDrawingList, CoDrawingInfo>
    {
        #region Properties

        /// <summary>
        /// Linear scan comparing Number.Value with ordinal, case-sensitive string equality; an
        /// empty list gives false.
        /// </summary>
        public bool Contains(string drawingNumber)
        {
            foreach (CoDrawingInfo drawing in this)
            {
                if (drawing.Number.Value == drawingNumber)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first row whose Id matches, or null when none does.
        /// </summary>
        public CoDrawingInfo GetCoDrawingInfo(Guid id)
        {
            foreach (CoDrawingInfo item in this)
            {
                if (item.Id == id)
                    return item;
            }
            return null;
        }

        #endregion

        #region Factory methods

        public static CoDrawingList GetListByProject(Guid projectId)
        {
            // The project path leaves jobId null, which DataPortal_Fetch turns into Guid.Empty,
            // and that selects the project filter.
            return GetList(projectId, null, true);
        }

        public static CoDrawingList GetListByJob(Guid jobId)
        {
            return GetList(null, jobId, false);
        }        

        private static CoDrawingList GetList(Guid? projectId, Guid? jobId, bool loadJobNumber)
        {
            var criteria = new Criteria(projectId, jobId, loadJobNumber);
            return DataPortal.Fetch<CoDrawingList>(criteria);
        }
        #endregion

        #region Factory async methods

        public static async Task<CoDrawingList> GetListByProjectAsync(Guid projectId)
        {
            return await GetListAsync(projectId, null, true);
        }

        public static async Task<CoDrawingList> GetListByJobAsync(Guid jobId)
        {
            return await GetListAsync(null, jobId, false);
        }

        private static async Task<CoDrawingList> GetListAsync(Guid? projectId, Guid? jobId, bool loadJobNumber)
        {
            var criteria = new Criteria(projectId, jobId, loadJobNumber);
            return await DataPortal.FetchAsync<CoDrawingList>(criteria);
        }
        #endregion

        #region DataAccess

        [Serializable]
        private class Criteria : CriteriaBase<Criteria>
        {
            /// <summary>
            /// Both ids are nullable so either can be absent; DataPortal_Fetch maps a missing one
            /// to Guid.Empty.
            /// </summary>
            public Guid? ProjectId { get; private set; }
            public Guid? JobId { get; private set; }
            public bool LoadJobNumber { get; private set; }

            public Criteria(Guid? projectId, Guid? jobId, bool loadJobNumber)
            {
                ProjectId = projectId;
                JobId = jobId;
                LoadJobNumber = loadJobNumber;
            }
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            // Change notifications are switched off during the load and switched back on at the
            // end.
            RaiseListChangedEvents = false;

            Guid projectId = Guid.Empty;
            Guid jobId = Guid.Empty;
            if (criteria.ProjectId.HasValue)
                projectId = criteria.ProjectId.Value;
            if (criteria.JobId.HasValue)
                jobId = criteria.JobId.Value;

            using (var manager = DbContextManager<EfDbContext>.GetManager(ConnectionStringHelper.ConnectionString))
            {
                var ctx = manager.DbContext;
                // The filter keys on jobId alone: Guid.Empty filters by the job's ProjectId, and
                // any other value filters by the drawing's JobId. GetListByJob(j) keeps drawings
                // with JobId j, while GetListByProject(p) keeps every drawing whose job has
                // ProjectId p. GetListByJob(Guid.Empty) therefore takes the project branch with an
                // empty project id. Rows come out ordered by job number, then by drawing number.
                IQueryable<DrawingInfoDto> data =
                    ctx.DrawingBases
                    .Select(d => new { d, d.JobBase })
                    .Where(h => jobId == Guid.Empty ? (h.JobBase.ProjectId == projectId) : (h.d.JobId == jobId))
                    .OrderBy(h => h.JobBase.Number)
                    .ThenBy(h => h.d.Number)                    
                    .Select(h => new DrawingInfoDto
                    {
                        Id = h.d.Id,
                        ProjectId = h.JobBase.ProjectId,
                        JobId = h.d.JobId,
                        JobNumber = h.JobBase.Number,
                        ModelId = h.d.ModelId,
                        Number = h.d.Number
                    });

                // Add needs the list to be writable, so it is unlocked for the loop and locked
                // again afterwards.
                IsReadOnly = false;
                foreach (DrawingInfoDto dto in data)
                {
                    // FetchChild runs CoDrawingInfo.Child_Fetch with this DTO.
                    CoDrawingInfo child = DataPortal.FetchChild<CoDrawingInfo>(dto);
                    this.Add(child);
                }

                IsReadOnly = true;
            }

            RaiseListChangedEvents = true;
            // The list is finally left unlocked, with AllowEdit set.
            IsReadOnly = false;
            AllowEdit = true;
        }
        #endregion
    }
}
