using System;
using System.ComponentModel.DataAnnotations;

namespace Lanlanix.DALCart.Models
{
    /// <summary>
    /// Configuración general: un valor por llave.
    /// </summary>
    public class GeneralSetting
    {
        [Key]
        public string ConfigKey { get; set; }
        public string ConfigValue { get; set; }
    }

    /// <summary>
    /// Bitácora de errores de los servicios.
    /// </summary>
    public class ErrorLog
    {
        [Key]
        public int IDErrorLog { get; set; }
        public short IDSourceApp { get; set; }
        public string Message { get; set; }
        public string Detail { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
