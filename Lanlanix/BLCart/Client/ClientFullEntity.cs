using BLEcommerce.Config.Error;
using Lanlanix.DALCart;
using Lanlanix.DALCart.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Lanlanix.BLCart.Client
{
    /// <summary>
    /// Cliente registrado. La contraseña llega en Password y se guarda solo su hash (PasswordHash);
    /// Coupon es el cupón de bienvenida que se registra con el cliente. Al actualizarlo, sus marcas de estado se conservan.
    /// </summary>
    public class ClientFullEntity : ClientBase
    {
        public string PasswordHash { get; set; }
        // Correo validado, consentimiento informado, contraseña por cambiar (tras recuperarla), tipo de registro
        // (1 completo, 2 página de aterrizaje) y tipo de cliente
        public bool IsAccountValidated { get; set; }
        public bool HasInformedConsent { get; set; }
        public bool MustChangePassword { get; set; }
        public int IdRegistrationType { get; set; } = 1;
        public int IdClientType { get; set; } = 1;
        public DateTime CreateDate { get; set; }
        public string CreateProgId { get; set; }
        public string CreateUserId { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateProgId { get; set; }
        public string UpdateUserId { get; set; }
        [NotMapped]
        public string Password { get; set; }
        [NotMapped]
        public string Coupon { get; set; }

        public bool ValidateActiveUser(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Clients.Any(c => c.IDClient == idClient && c.IsActive);
            }
        }

        public static ClientFullEntity GetClientFullData(int idClient)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Clients.AsNoTracking().FirstOrDefault(c => c.IDClient == idClient);
            }
        }

        public static ClientFullEntity GetClientByEmail(string email)
        {
            string text = (email ?? "").Trim().ToLower();
            using (var db = new LanlanixBaseCartEntities())
            {
                return db.Clients.AsNoTracking().FirstOrDefault(c => c.Email == text);
            }
        }

        // Códigos de los datos que faltan o no sirven; un cliente nuevo (IDClient 0) necesita contraseña y un correo que nadie use
        public static List<string> ValidateEntityData(ClientFullEntity client, bool withCoupon)
        {
            if (client == null)
                return new List<string> { "CLIVAL0001" };
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(client.Name) || string.IsNullOrWhiteSpace(client.LastName))
                errors.Add("CLIVAL0001");
            if (client.Email == null || !Regex.IsMatch(client.Email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                errors.Add("CLIVAL0002");
            if (client.Identification == null || !Regex.IsMatch(client.Identification.Trim(), @"^\d{9,12}$"))
                errors.Add("CLIVAL0003");
            if (client.IDClient == 0 && string.IsNullOrEmpty(client.Password))
                errors.Add("CLIVAL0004");
            var sameEmail = GetClientByEmail(client.Email);
            if (sameEmail != null && sameEmail.IDClient != client.IDClient)
                errors.Add("CLIVAL0005");
            if (client.IDClient != 0 && GetClientFullData(client.IDClient) == null)
                errors.Add("CLIVAL0006");
            if (withCoupon && string.IsNullOrWhiteSpace(client.Coupon))
                errors.Add("CLIVAL0007");
            return errors;
        }

        // Copia lista para guardar: datos limpios, la contraseña como hash (o la anterior si no viene) y los de auditoría
        public ClientFullEntity ClientToSave(string progId, string userId)
        {
            var previous = IDClient == 0 ? null : GetClientFullData(IDClient);
            return new ClientFullEntity
            {
                IDClient = IDClient, Name = Name?.Trim(), LastName = LastName?.Trim(), Email = Email?.Trim().ToLower(),
                Identification = Identification?.Trim(), Phone = Phone?.Trim(),
                PasswordHash = string.IsNullOrEmpty(Password) ? PasswordHash ?? previous?.PasswordHash : ClientAccount.Hash(Password),
                IsActive = previous == null || previous.IsActive,
                CreateDate = previous == null ? DateTime.Now : previous.CreateDate,
                CreateProgId = previous == null ? progId : previous.CreateProgId,
                CreateUserId = previous == null ? userId : previous.CreateUserId,
                UpdateDate = previous == null ? (DateTime?)null : DateTime.Now, UpdateProgId = progId, UpdateUserId = userId,
                IsAccountValidated = previous != null && previous.IsAccountValidated, HasInformedConsent = previous != null && previous.HasInformedConsent,
                MustChangePassword = previous != null && previous.MustChangePassword && string.IsNullOrEmpty(Password),
                IdRegistrationType = previous == null ? IdRegistrationType : previous.IdRegistrationType,
                IdClientType = previous == null ? IdClientType : previous.IdClientType
            };
        }

        // Inserta el cliente nuevo o actualiza el existente
        public SaveClientResult Save(string progId, string userId)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                if (IDClient == 0)
                    db.Clients.Add(this);
                else
                    db.Clients.Update(this);
                db.SaveChanges();
            }
            return new SaveClientResult { IsValid = true, Client = this };
        }

        // Registra el cupón de bienvenida del cliente; false si no es un certificado activo
        public static bool AddClientCoupon(int idClient, string coupon)
        {
            using (var db = new LanlanixBaseCartEntities())
            {
                if (!db.GiftCertificates.Any(g => g.Code == coupon && g.IsActive))
                    return false;
                db.ClientCoupons.Add(new ClientCoupon { IDClient = idClient, Code = coupon, CreateDate = DateTime.Now });
                return db.SaveChanges() == 1;
            }
        }

        // Deshace un registro a medias: borra el cliente nuevo con sus cupones (el existente lo restaura quien llama) y deja el error en la bitácora
        public static void ClientRegistrationRollbackWithErrorLog(int idClient, string error, string request, bool isNew, string detail = "")
        {
            if (isNew)
                using (var db = new LanlanixBaseCartEntities())
                {
                    db.ClientCoupons.RemoveRange(db.ClientCoupons.Where(c => c.IDClient == idClient));
                    db.Clients.RemoveRange(db.Clients.Where(c => c.IDClient == idClient));
                    db.SaveChanges();
                }
            new ErrorHandler().ErrorLog(new System.Exception("Registro de cliente revertido (" + idClient + "): " + error + " " + detail + " | " + request), short.Parse(System.Configuration.ConfigurationManager.AppSettings["IDSourceApp"]));
        }
    }

    public class SaveClientResult
    {
        public bool IsValid { get; set; }
        public List<string> Messages { get; set; }
        public ClientFullEntity Client { get; set; }
    }

    /// <summary>
    /// Cupón registrado con un cliente.
    /// </summary>
    public class ClientCoupon
    {
        [Key]
        public int IDClientCoupon { get; set; }
        public int IDClient { get; set; }
        public string Code { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
