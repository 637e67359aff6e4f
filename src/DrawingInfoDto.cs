/*
 * Holds one drawing's identity and the project, job and optional model it links to, with no logic
 * of its own.
 */
using Microsoft.EntityFrameworkCore;
using Dravidor.Business;
using Dravidor.Data.Ef;
using System;

namespace Dravidor.Cooperative.Business
{
    [Serializable]
    public class DrawingInfoDto
    {
        public Guid Id { get; set; }                
        public Guid ProjectId { get; set; }
        public Guid JobId { get; set; }
        public string JobNumber { get; set; }
        /// <summary>
        /// Nullable, so a drawing can exist without a linked model.
        /// </summary>
        public Guid? ModelId { get; set; }
        public string Number { get; set; }
    }
}
