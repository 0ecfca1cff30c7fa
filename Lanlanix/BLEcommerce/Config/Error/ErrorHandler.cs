using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using System;

namespace BLEcommerce.Config.Error
{
    /// <summary>
    /// Registra los errores de los servicios en la bitácora (tabla ErrorLogs) y en el log del host.
    /// </summary>
    public class ErrorHandler
    {
        public void ErrorLog(Exception ex, short idSourceApp)
        {
            Console.Error.WriteLine("[" + idSourceApp + "] " + ex);
            using (var db = new LanlanixBaseCartEntities())
            {
                db.ErrorLogs.Add(new ErrorLog
                {
                    IDSourceApp = idSourceApp,
                    Message = ex.Message,
                    Detail = ex.ToString(),
                    CreateDate = DateTime.Now
                });
                db.SaveChanges();
            }
        }
    }
}
