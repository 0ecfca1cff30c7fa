/*
 * Holds entity types for client types, contact subjects and messages, registry persons, and login,
 * banner and widget click logs. Each type has static helpers that open a fresh
 * LanlanixBaseCartEntities context per call. A contact message is meant to pass ValidateEntityData
 * before Save; Save stores the row and then queues a notice to the subject's email through
 * ClientAccount.QueueEmail. The log inserts return true only when SaveChanges reports exactly one
 * written row.
 */
using Lanlanix.DALCart;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Lanlanix.BLCart.Client
{
    public class ClientType
    {
        [Key]
        public int IDClientType { get; set; }
        public string Name { get; set; }

        public static List<ClientType> GetAllClientTypes()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Ordered by id, so the list order stays stable between calls.
                return db.ClientTypes.OrderBy(t => t.IDClientType).ToList();
            }
        }
    }

    /// <summary>
    /// Asunto de un mensaje de contacto; IsVisible los que se ofrecen en el formulario.
    /// </summary>
    public class ClientInteractionSubject
    {
        [Key]
        public int IDClientInteractionSubject { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public bool IsVisible { get; set; }

        public static List<ClientInteractionSubject> GetAllVisibleClientInteractionSubject()
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.ClientInteractionSubjects.Where(s => s.IsVisible).OrderBy(s => s.Description).ToList();
            }
        }
    }

    /// <summary>
    /// Mensaje de contacto (consulta o queja) de un cliente o visitante sobre un asunto.
    /// </summary>
    public class ClientInteraction
    {
        [Key]
        public int IDClientInteraction { get; set; }
        public int IDClient { get; set; }
        public int IDClientInteractionSubject { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Message { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateProgId { get; set; }
        public string CreateUserId { get; set; }

        // CLINTVAL0001 asunto que no existe o no se ofrece, CLINTVAL0002 sin mensaje, CLINTVAL0003 sin correo ni cliente
        public static List<string> ValidateEntityData(ClientInteraction interaction)
        {
            // A null interaction gets only CLINTVAL0002 back; the subject and email checks are
            // skipped.
            if (interaction == null)
                return new List<string> { "CLINTVAL0002" };
            var errors = new List<string>();
            using (var db = new LanlanixBaseCartEntities())
            {
                // Hidden subjects (IsVisible false) are rejected with the same code as ids that do
                // not exist.
                if (!db.ClientInteractionSubjects.Any(s => s.IDClientInteractionSubject == interaction.IDClientInteractionSubject && s.IsVisible))
                    errors.Add("CLINTVAL0001");
            }
            if (string.IsNullOrWhiteSpace(interaction.Message))
                errors.Add("CLINTVAL0002");
            // An IDClient of zero or less counts as an anonymous visitor, who must supply an
            // email. A registered client may leave it empty.
            if (interaction.IDClient <= 0 && string.IsNullOrWhiteSpace(interaction.Email))
                errors.Add("CLINTVAL0003");
            return errors;
        }

        // Guarda el mensaje y deja en cola el aviso al correo del asunto
        public bool Save(string progId, string userId)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // Resetting the key lets the database assign it. After SaveChanges the property
                // holds the generated id, which the email subject uses; for example, description
                // "Queja" and id 42 give "Queja #42".
                IDClientInteraction = 0;
                CreateDate = DateTime.Now;
                CreateProgId = progId;
                CreateUserId = userId;
                db.ClientInteractions.Add(this);
                db.SaveChanges();
                // This runs after the message row is saved, so if this lookup throws (First with
                // no match) or queueing fails, the stored message remains.
                var subject = db.ClientInteractionSubjects.First(s => s.IDClientInteractionSubject == IDClientInteractionSubject);
                // The return value reflects only whether the email was queued. The sender label
                // falls back to Email when Name is null.
                return ClientAccount.QueueEmail(subject.Email, subject.Description + " #" + IDClientInteraction, (Name ?? Email) + ": " + Message);
            }
        }
    }

    /// <summary>
    /// Persona del padrón por su identificación, para llenar el registro.
    /// </summary>
    public class PersonData
    {
        [Key]
        public string Identification { get; set; }
        public string Name { get; set; }
        public string FirstLastName { get; set; }
        public string SecondLastName { get; set; }
        public DateTime? BirthDate { get; set; }

        public static PersonData GetPersonData(string identification)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // An exact match on the identification, with no trimming; returns null when the
                // person is not in the table.
                return db.Persons.FirstOrDefault(p => p.Identification == identification);
            }
        }
    }

    /// <summary>
    /// Inicio de sesión registrado para el datalake.
    /// </summary>
    public class DatalakeLoginEcommerce
    {
        [Key]
        public int IDDatalakeLoginEcommerce { get; set; }
        public int IDClient { get; set; }
        public string Email { get; set; }
        public string Source { get; set; }
        public string DeviceType { get; set; }
        public string IPAddress { get; set; }
        public DateTime? LoginDate { get; set; }

        // false si no trae cliente ni correo
        public static bool InsertDatalakeLoginEcommerce(DatalakeLoginEcommerce row)
        {
            // A row needs either a positive client id or an email; otherwise nothing is written.
            if (row == null || (row.IDClient <= 0 && string.IsNullOrEmpty(row.Email)))
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                row.IDDatalakeLoginEcommerce = 0;
                // A login date supplied by the caller is kept; a missing one becomes the current
                // local time.
                row.LoginDate = row.LoginDate ?? DateTime.Now;
                db.DatalakeLoginsEcommerce.Add(row);
                return db.SaveChanges() == 1;
            }
        }
    }
}

namespace Lanlanix.BLCart
{
    /// <summary>
    /// Clic en un banner (ImageFile).
    /// </summary>
    public class BannerClickLog
    {
        [Key]
        public int IDBannerClickLog { get; set; }
        public int IDImageFile { get; set; }
        public int IDClient { get; set; }
        public string Source { get; set; }
        public DateTime CreateDate { get; set; }

        // false si el banner no existe
        public static bool InsertBannerClickLog(BannerClickLog row)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                // A null row or an image id that is not in ImageFiles returns false without
                // writing anything.
                if (row == null || !db.ImageFiles.Any(i => i.IDImageFile == row.IDImageFile))
                    return false;
                // A new object is built so that only these four fields are taken from the caller;
                // any key or CreateDate sent in is ignored.
                db.BannerClickLogs.Add(new BannerClickLog { IDImageFile = row.IDImageFile, IDClient = row.IDClient, Source = row.Source, CreateDate = DateTime.Now });
                return db.SaveChanges() == 1;
            }
        }
    }

    /// <summary>
    /// Clic en un widget promocional (Widget) que lleva a un producto (SKU).
    /// </summary>
    public class PromotionalWidget
    {
        [Key]
        public int IDPromotionalWidget { get; set; }
        public string Widget { get; set; }
        public string Sku { get; set; }
        public int IDClient { get; set; }
        public string Source { get; set; }
        public DateTime CreateDate { get; set; }

        // false si no trae el widget
        public static bool InsertPromotionalWidgetClickLog(PromotionalWidget row)
        {
            // Only the widget name is required; Sku and IDClient may be empty or zero.
            if (row == null || string.IsNullOrWhiteSpace(row.Widget))
                return false;
            using (var db = new LanlanixBaseCartEntities())
            {
                // As with banner clicks, the caller's key and CreateDate are discarded and the
                // current time is used.
                db.PromotionalWidgetClicks.Add(new PromotionalWidget { Widget = row.Widget, Sku = row.Sku, IDClient = row.IDClient, Source = row.Source, CreateDate = DateTime.Now });
                return db.SaveChanges() == 1;
            }
        }
    }
}
