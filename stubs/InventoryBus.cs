// Stand-in for the inventory bus (SOAP): stock per SKU and shop from its own data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WcfLanlanixCart.srf_inventory;

namespace Stubs
{
    // The one operation of the bus that the host calls; names and actions as in src/srf_inventory/IInventario.cs.
    [ServiceContract(Name = "IInventario", Namespace = "http://tempuri.org/")]
    public interface IInventoryBus
    {
        [OperationContract(Action = "http://tempuri.org/IInventario/ConsultarDisponibilidadSku", ReplyAction = "http://tempuri.org/IInventario/ConsultarDisponibilidadSkuResponse")]
        ResponseObject ConsultarDisponibilidadSku(string json);
    }

    public class InventoryBusService : IInventoryBus
    {
        // json is a Criterio: {"Valor":"1001,100101","Separador":","}; Value and Messages are JSON texts.
        public ResponseObject ConsultarDisponibilidadSku(string json)
        {
            List<string> skus = InventoryBus.ParseCriterio(json);
            if (skus == null)
                return new ResponseObject
                {
                    Ok = false,
                    Value = "[]",
                    Messages = JsonConvert.SerializeObject(new[] { new Message { Code = "INV0001", Description = "Criterio inválido" } }),
                };
            return new ResponseObject { Ok = true, Value = JsonConvert.SerializeObject(InventoryBus.Rows(skus)), Messages = "[]" };
        }
    }

    public static class InventoryBus
    {
        // One inventory row, in the order the bus gives its fields.
        public class Row
        {
            public string Sku { get; set; }
            public string CodigoFarmacia { get; set; }
            public string Farmacia { get; set; }
            public int Cantidad { get; set; }
        }

        // Shop code -> name, and SKU -> (shop code, quantity) in file order; read once from inventory-stock.json beside the exe.
        static readonly Dictionary<string, string> Shops;
        static readonly Dictionary<string, List<KeyValuePair<string, int>>> Stock = new Dictionary<string, List<KeyValuePair<string, int>>>();

        static InventoryBus()
        {
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "inventory-stock.json")));
            Shops = data["shops"].ToObject<Dictionary<string, string>>();
            foreach (JProperty sku in ((JObject)data["stock"]).Properties())
                Stock[sku.Name] = ((JObject)sku.Value).Properties().Select(p => new KeyValuePair<string, int>(p.Name, (int)p.Value)).ToList();
        }

        // One row per (requested SKU, shop listed for it), in request order; unknown SKUs are skipped.
        public static List<Row> Rows(IEnumerable<string> skus)
        {
            var rows = new List<Row>();
            foreach (string sku in skus)
            {
                List<KeyValuePair<string, int>> shops;
                if (!Stock.TryGetValue(sku, out shops)) continue;
                foreach (var s in shops)
                    rows.Add(new Row { Sku = sku, CodigoFarmacia = s.Key, Farmacia = Shops.TryGetValue(s.Key, out string name) ? name : s.Key, Cantidad = s.Value });
            }
            return rows;
        }

        // The SKUs of a Criterio's JSON (Valor split by Separador, default ","), or null when it is not a Criterio.
        public static List<string> ParseCriterio(string json)
        {
            JObject c;
            try { c = JObject.Parse(json ?? ""); }
            catch (JsonException) { return null; }
            JToken valor = c["Valor"], separador = c["Separador"];
            if (valor == null || (valor.Type != JTokenType.String && valor.Type != JTokenType.Integer)) return null;
            if (separador != null && separador.Type != JTokenType.String && separador.Type != JTokenType.Null) return null;
            string sep = (string)separador;
            if (string.IsNullOrEmpty(sep)) sep = ",";
            return ((string)valor).Split(new[] { sep }, StringSplitOptions.None).Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        // A WCF host with BasicHttpBinding (SOAP 1.1) at http://127.0.0.1:{port}/inventario, WSDL at ?wsdl.
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(InventoryBusService), new Uri("http://127.0.0.1:" + port + "/inventario"));
            host.AddServiceEndpoint(typeof(IInventoryBus), new BasicHttpBinding(), "");
            host.Description.Behaviors.Add(new ServiceMetadataBehavior { HttpGetEnabled = true });
            host.Open();
            Console.WriteLine("inventory bus (SOAP) listening on http://127.0.0.1:" + port + "/inventario");
            return host;
        }
    }
}
