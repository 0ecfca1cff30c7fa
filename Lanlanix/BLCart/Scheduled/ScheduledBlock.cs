using System;
using System.ComponentModel.DataAnnotations;

namespace Lanlanix.BLCart.Scheduled
{
    /// <summary>
    /// Bloque diario de entrega programada de una tienda: cuántos pedidos admite y cuántos ya tiene.
    /// </summary>
    public class ScheduledBlock
    {
        [Key]
        public int IDScheduledBlock { get; set; }
        public int IDShop { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public int Capacity { get; set; }
        public int Reserved { get; set; }
    }
}
