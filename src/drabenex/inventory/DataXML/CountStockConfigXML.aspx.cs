/*
 * Serves requests from the stock-count configuration screen. Page_Load opens a MySQL connection,
 * reads staff, language and filter values from the request into fields, then dispatches on the
 * action parameter to at most one handler. The handlers share that connection and those fields, so
 * Page_Load must run first. Lookup actions return JSON arrays of id-to-name pairs for dropdowns,
 * and listMaterial returns an XML grid of materials. genConfigGrid returns a JSON grid definition
 * with a display setting for each material group, and the two save actions turn a posted JSON
 * saveParam into material or group ids and answer with a status JSON.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;
using Newtonsoft.Json;
using InventoryStockCount;
using System.Text;
using System.Xml;
using POSInventoryPOROModule;
using ClsWebInventory;
using System.Threading;
using System.Globalization;
using JSONUtil;

public partial class Inventory_DataXML_CountStockConfigXML : System.Web.UI.Page
{
    /// <summary>
    /// Set only by GenConfigGrid, which builds the module from the staff, default inventory and
    /// language values read in Page_Load.
    /// </summary>
    private POSInventoryPOROModule.POSInventoryPOROModule posInv;
    private POSInventoryPOROModule.Document_Data docData;

    /// <summary>
    /// Replaced in Page_Load by the connection from CDBUtil; every handler passes this shared
    /// connection on to the data classes.
    /// </summary>
    private MySqlConnection conn = new MySqlConnection();
    private CDBUtil dbUtil = new CDBUtil();
    private int staffId;
    private int staffRole;
    private int defaultInv;
    /// <summary>
    /// The default of 2 survives only if parsing fails before langId is read, because a missing
    /// langId parameter converts to 0.
    /// </summary>
    private int langId = 2;
    private string action;
    private string ctf;
    private string inv;
    private string matGroupId;
    private string matDeptId;

    /// <summary>
    /// Receives, by reference, any message from Material_ListMaterialGroup in GenConfigGrid;
    /// nothing here reads it afterwards.
    /// </summary>
    private string resultText = "";

    private string dbShopId = "0";
    /// <summary>
    /// Stays "1" unless the request supplies a value other than "undefined"; ListMaterial and both
    /// save handlers parse it with Int32.Parse, so a non-numeric value throws there.
    /// </summary>
    private string countingType = "1";

    protected void Page_Load(Object source, EventArgs e)
    {
        try
        {
            // The connection is opened first because every action handler uses it; if this throws,
            // the outer catch skips the staff and language reads too.
            conn = dbUtil.EstablishConnection();

            // A missing or non-numeric DBShopID is absorbed here and leaves defaultInv at 0, so
            // the staff values below are still read.
            try
            {
                dbShopId = System.Configuration.ConfigurationSettings.AppSettings["DBShopID"];
                defaultInv = Int32.Parse(dbShopId);
            }
            catch (Exception)
            {

            }

            // Convert.ToInt32 turns an absent parameter (null) into 0. A non-numeric value throws,
            // and the outer catch skips the remaining reads, so a bad staffRole leaves langId at
            // 2.
            staffId = Convert.ToInt32(Request.Params.Get("staffId"));
            staffRole = System.Convert.ToInt32(Request.Params.Get("staffRole"));
            langId = System.Convert.ToInt32(Request.Params.Get("langId"));
        }
        catch
        {

        }


        if (Request.Params["action"] != null)
        {
            action = Request.Params["action"];
        }

        if (Request.Params["cft"] != null)
        {
            ctf = Request.Params["ctf"];
        }

        // The client sends the literal text "undefined" for unset selections; it is mapped to "0",
        // the same id the group and department dropdowns use for All.
        if (Request.Params["inv"] != null)
        {
            inv = Request.Params["inv"] != "undefined" ? Request.Params["inv"] : "0";
        }

        if (Request.Params["matGroupId"] != null)
        {
            matGroupId = Request.Params["matGroupId"] != "undefined" ? Request.Params["matGroupId"] : "0";
        }

        if (Request.Params["matDeptId"] != null)
        {
            matDeptId = Request.Params["matDeptId"] != "undefined" ? Request.Params["matDeptId"] : "0";
        }

        // countingType keeps its default of "1" when the parameter is absent or "undefined".
        if (Request.Params["countingType"] != null && Request.Params["countingType"] != "undefined")
        {
            countingType = Request.Params["countingType"];
        }

        // A missing or unknown action matches no case, and the response stays empty.
        switch (action)
        {
            case "listMaterial":
                ListMaterial();
                break;
            case "save":
                SaveStockCountConfig();
                break;
            case "genConfigGrid":
                GenConfigGrid();
                break;
            case "saveMaterialGroupAmount":
                SaveStockCountAmountConfig();
                break;
            case "loadInv":
                LoadInv();
                break;
            case "loadCountingType":
                LoadCountingType();
                break;
            case "loadMaterialGroup":
                LoadMaterialGroup();
                break;
            case "loadMaterialDept":
                LoadMaterialDept();
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Lists the materials for the chosen counting type, inventory, group and department, and
    /// writes them as an XML grid.
    /// </summary>
    protected void ListMaterial()
    {

        Material material = new Material(Int32.Parse(countingType), conn);
        // Convert.ToInt32 makes an absent inv, matGroupId or matDeptId equal to 0.
        List<Material> materialList = material.MaterialList(dbUtil, conn, System.Convert.ToInt32(inv), System.Convert.ToInt32(matGroupId), System.Convert.ToInt32(matDeptId));
        // An empty result returns the JSON marker {"res":"0"} instead of XML, so the caller has to
        // handle both formats.
        if (materialList.Count > 0)
        {
            GenerateXMLDoc(materialList);
        }
        else
        {
            Response.Write("{\"res\":\"0\"}");
        }
    }

    /// <summary>
    /// Saves the count configuration for the posted materials within the selected inventory, group
    /// and department, and writes a status JSON.
    /// </summary>
    protected void SaveStockCountConfig()
    {

        string saveParam = Request.Params["saveParam"];
        MaterialCountData data = (MaterialCountData)JavaScriptConvert.DeserializeObject(saveParam, typeof(MaterialCountData));

        List<Material> materialList = new List<Material>();
        // Only MaterialId is copied from each posted entry, and the other Material properties keep
        // their defaults.
        for (int i = 0; i < data.StockCountData.Length; i++)
        {
            Material material = new Material();
            material.MaterialId = data.StockCountData[i].MaterialId;
            materialList.Add(material);
        }


        Material m = new Material(Int32.Parse(countingType), conn);

        bool result = m.saveCountConfig(dbUtil, conn, Convert.ToInt32(inv), Convert.ToInt32(inv), materialList, Convert.ToInt32(matGroupId), Convert.ToInt32(matDeptId));
        if (result == true)
        {
            // Status "1" carries a Thai message saying the settings were saved, and status "0" one
            // saying they could not be saved.
            Response.Write("{\"status\":\"1\", \"mesg\":\"บันทึกการตั้งค่าเรียบร้อย.\"}");
        }
        else
        {
            Response.Write("{\"status\":\"0\", \"mesg\":\"ไม่สามารถบันทึกการตั้งค่าได้.\"}");
        }

    }

    /// <summary>
    /// Same flow as SaveStockCountConfig, but it copies MaterialGroupId from each entry and saves
    /// at group level. It also clears the response and sets a JSON content type before writing.
    /// </summary>
    protected void SaveStockCountAmountConfig()
    {
        StringBuilder responseString = new StringBuilder();

        string saveParam = Request.Params["saveParam"];
        MaterialCountData data = (MaterialCountData)JavaScriptConvert.DeserializeObject(saveParam, typeof(MaterialCountData));

        List<Material> materialGroupList = new List<Material>();
        for (int i = 0; i < data.StockCountData.Length; i++)
        {
            Material material = new Material();
            material.MaterialGroupId = data.StockCountData[i].MaterialGroupId;
            materialGroupList.Add(material);
        }

        Material m = new Material(Int32.Parse(countingType), conn);
        bool result = m.saveMaterialGroupCountConfig(dbUtil, conn, Convert.ToInt32(inv), Convert.ToInt32(inv), materialGroupList);
        if (result == true)
        {
            responseString.Append("{\"status\":\"1\", \"mesg\":\"บันทึกการตั้งค่าเรียบร้อย.\"}");
        }
        else
        {
            responseString.Append("{\"status\":\"0\", \"mesg\":\"ไม่สามารถบันทึกการตั้งค่าได้.\"}");
        }

        Response.Clear();
        Response.ContentType = "application/json";
        Response.Write(responseString.ToString());
    }

    /// <summary>
    /// Writes a jqGrid-style rows document straight to the response output stream in UTF-8, then
    /// ends the request.
    /// </summary>
    public void GenerateXMLDoc(List<Material> materialList)
    {
        Response.Clear();
        Response.ContentType = "text/xml";
        XmlTextWriter writer = new XmlTextWriter(Response.OutputStream, System.Text.Encoding.UTF8);
        writer.WriteStartDocument();
        writer.WriteStartElement("rows");
        // page is fixed at 1, and total and records are left empty, so the grid shows everything
        // on one page.
        writer.WriteElementString("page", "1");
        writer.WriteElementString("total", ""); 
        writer.WriteElementString("records", "");

        if (materialList.Count > 0)
        {
            for (int i = 0; i <= materialList.Count - 1; i++)
            {
                writer.WriteStartElement("row");
                // The row id and first cell are 1-based positions; the third material gets id 3
                // and first cell 3.
                writer.WriteAttributeString("id", (i + 1).ToString()); // attribute id
                writer.WriteElementString("cell", (i + 1).ToString());
                writer.WriteElementString("cell", materialList[i].MaterialId.ToString());
                writer.WriteElementString("cell", materialList[i].MaterialCode.ToString());
                // The name goes in CDATA so that characters such as & or < in names do not break
                // the XML.
                writer.WriteStartElement("cell");
                writer.WriteCData(materialList[i].MaterialName.ToString());
                writer.WriteEndElement();
                writer.WriteElementString("cell", materialList[i].MaterialGroupName.ToString());
                writer.WriteElementString("cell", materialList[i].MaterialDeptName.ToString());
                writer.WriteElementString("cell", materialList[i].MaterialConfig.ToString());
                writer.WriteEndElement();//</row>
            }
        }
        writer.WriteEndElement(); //</rows>
        writer.WriteEndDocument();
        writer.Flush();
        // Ends the request after the flush, so nothing else is appended to the XML.
        Response.End();
    }

    /// <summary>
    /// Builds a JSON grid definition (column names, column models and a dataset) that lists every
    /// material group with its show-remaining-amount setting.
    /// </summary>
    protected void GenConfigGrid()
    {
        posInv = new POSInventoryPOROModule.POSInventoryPOROModule(dbUtil, conn, staffId, defaultInv, langId);
        docData = new Document_Data();
        List<ListMaterialGroup_Data> materialGroupList = new List<ListMaterialGroup_Data>();

        // Fills materialGroupList by reference.
        posInv.Material_ListMaterialGroup(docData, ref materialGroupList, ref resultText);

        StringBuilder response = new StringBuilder();
        StringBuilder colNames = new StringBuilder();
        StringBuilder colModel = new StringBuilder();
        StringBuilder data = new StringBuilder();

        // The parts are joined in order. colNames ends with a comma so colModel follows directly,
        // and data begins with a comma, so with no groups the object closes as {colNames,
        // colModel}.
        response.Append("{");

        // Column header
        colNames.Append("\"colNames\":[\"#\", \"รหัสกลุ่มวัตถุดิบ\", \"ชื่อกลุ่มวัตถุดิบ\", \"การตั้งค่า\", \"materialGroupId\", \"config\"],");

        // Column model
        colModel.Append("\"colModel\":[");
        colModel.Append("{\"index\":\"id\", \"name\":\"id\", \"jsonmap\":\"id\", \"width\":5, \"align\":\"right\"},");
        colModel.Append("{\"index\":\"materialgroupcode\", \"name\":\"materialgroupcode\", \"jsonmap\":\"materialgroupcode\", \"width\":90, \"sortable\":false},");
        colModel.Append("{\"index\":\"materialgroupname\", \"name\":\"materialgroupname\", \"jsonmap\":\"materialgroupname\", \"width\":120, \"sortable\":false},");
        colModel.Append("{\"index\":\"configtext\", \"name\":\"configtext\", \"jsonmap\":\"configtext\", \"width\":40, \"align\":\"center\", \"sortable\":false},");
        // The two hidden columns carry the group id and the 0/1 flag for client-side use without
        // displaying them.
        colModel.Append("{\"index\":\"materialgroupid\", \"name\":\"materialgroupid\", \"jsonmap\":\"materialgroupid\", \"hidden\":true},");
        colModel.Append("{\"index\":\"config\", \"name\":\"config\", \"jsonmap\":\"config\", \"hidden\":true}");
        colModel.Append("]");

        if (materialGroupList.Count > 0)
        {
            data.Append(",\"materialGroupList\":{\"dataset\":[");

            for (int i = 0; i <= materialGroupList.Count - 1; i++)
            {
                // Each group creates its own Material and runs one lookup against the selected
                // inventory, so N groups cost N queries.
                Material material = new Material();

                // The label defaults to the Thai text for not showing the remaining amount. It
                // switches to the showing label, with flag 1, when the lookup returns true.
                string config = "ไม่แสดงจำนวนคงเหลือ";
                int configNumber = 0;
                // see all material that have flag show amount value, case false there show none amount.
                if (material.FindMaterialThatShowOrHideAmount(dbUtil, conn, Convert.ToInt32(inv), materialGroupList[i].MaterialGroupID) == true)
                {
                    config = "แสดงจำนวนคงเหลือ";
                    configNumber = 1;
                }
                else
                {
                    configNumber = 0;
                }

                // JsonConvert.ToString quotes and escapes the group code and name; the other
                // values are placed between hand-written quotes.
                data.Append("{\"id\":\"" + (i + 1) + "\", \"materialgroupcode\": " + JsonConvert.ToString(materialGroupList[i].MaterialGroupCode) + ",");
                data.Append("\"materialgroupname\":" + JsonConvert.ToString(materialGroupList[i].MaterialGroupName) + ",");
                data.Append("\"configtext\":\"" + config + "\",\"materialgroupid\":\"" + materialGroupList[i].MaterialGroupID + "\",");
                data.Append("\"config\":\"" + configNumber + "\"}");

                // The separator goes between entries only; with 3 groups, commas follow entries 1
                // and 2.
                if (i < materialGroupList.Count - 1)
                    data.Append(",");
            }

            // The pager, records and total values are fixed and do not reflect the real count.
            data.Append("],\"pager\":1,\"records\":0,\"total\":0}");
        }

        response.Append(colNames.ToString());
        response.Append(colModel.ToString());
        response.Append(data.ToString());
        response.Append("}");

        Response.Clear();
        Response.ContentType = "application/json";
        Response.Write(response.ToString());
    }


    /// <summary>
    /// Lists the inventories visible to this staff role as one-entry dictionaries keyed by
    /// ProductLevelID, named invList.
    /// </summary>
    protected void LoadInv()
    {
        List<Shop_Data> shopList = ClsWebInventory.Shops.GetInventoryViewForStock(dbUtil, conn, staffRole);

        JSONArray jArr = new JSONArray();
        jArr.JsonArrName = "invList";
        if (shopList.Count > 0)
        {
            for (int i = 0; i <= shopList.Count - 1; i++)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add(shopList[i].ProductLevelID.ToString(), shopList[i].ProductLevelName);
                jArr.DicList.Add(data);
            }
        }
        else
        {
            // With no visible inventories, the single product level for defaultInv (from DBShopID)
            // is returned instead, so the list is never empty.
            ProductLevel pl = new ProductLevel();
            pl.GetProductLevel(conn, defaultInv);

            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add(pl.ProductLevelId.ToString(), pl.ProductLevelName);
            jArr.DicList.Add(data);
        }

        JSONFormat jf = new JSONFormat(jArr);
        Response.Clear();
        Response.ContentType = "application/json";
        Response.Write(jf.JsonFormatString());
    }

    /// <summary>
    /// Returns the stock-count types for the request language as id-to-name pairs named
    /// countingTypeList.
    /// </summary>
    protected void LoadCountingType()
    {
        Material material = new Material();
        List<Material> stockCountTypes = material.ListStockCountMaterialSetting(dbUtil, conn, langId);
        // Switches the current thread to en-US before the data binding, so culture-sensitive
        // formatting later in this request uses those conventions.
        CultureInfo cultureInfo = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentCulture = cultureInfo;
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
        Page.DataBind();

        // Types are first copied into CountType holders and then turned into dictionaries, two
        // passes over the same data.
        List<CountType> countTypeList = new List<CountType>();
        for (int i = 0; i <= stockCountTypes.Count - 1; i++)
        {
            CountType countType = new CountType();
            countType.countTypeId = stockCountTypes[i].StockCountTypeId;
            countType.countTypeName = stockCountTypes[i].StockCountName;
            countTypeList.Add(countType);
        }

        JSONArray jArr = new JSONArray();
        jArr.JsonArrName = "countingTypeList";
        for (int i = 0; i < countTypeList.Count; i++)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add(countTypeList[i].countTypeId.ToString(), countTypeList[i].countTypeName);
            jArr.DicList.Add(data);
        }

        JSONFormat jf = new JSONFormat(jArr);
        Response.Clear();
        Response.ContentType = "application/json";
        Response.Write(jf.JsonFormatString());
    }

    /// <summary>
    /// A "0" / "-- All --" entry goes first; 0 is the id the other actions treat as no group
    /// filter.
    /// </summary>
    protected void LoadMaterialGroup()
    {
        Material material = new Material();
        List<Material> materialGroup = material.listMaterialGroup(dbUtil, conn);

        JSONArray jArr = new JSONArray();
        jArr.JsonArrName = "materialGroupList";

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("0", "-- All --");
        jArr.DicList.Add(data);
        for (int i = 0; i <= materialGroup.Count - 1; i++)
        {
            data = new Dictionary<string, string>();
            data.Add(materialGroup[i].MaterialGroupId.ToString(), materialGroup[i].MaterialGroupName);
            jArr.DicList.Add(data);
        }

        JSONFormat jf = new JSONFormat(jArr);
        Response.Clear();
        Response.ContentType = "application/json";
        Response.Write(jf.JsonFormatString());
    }

    /// <summary>
    /// Departments are filtered by matGroupId, which becomes 0 when absent. The list starts with
    /// the same "0" / "-- All --" entry.
    /// </summary>
    protected void LoadMaterialDept()
    {
        Material material = new Material();
        List<Material> materialDept = material.listMaterialDept(dbUtil, conn ,Convert.ToInt32(matGroupId));

        JSONArray jArr = new JSONArray();
        jArr.JsonArrName = "materialDeptList";

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("0", "-- All --");
        jArr.DicList.Add(data);
        for (int i = 0; i <= materialDept.Count - 1; i++)
        {
            data = new Dictionary<string, string>();
            data.Add(materialDept[i].MaterialDeptId.ToString(), materialDept[i].MaterialDeptName);
            jArr.DicList.Add(data);
        }

        JSONFormat jf = new JSONFormat(jArr);
        Response.Clear();
        Response.ContentType = "application/json";
        Response.Write(jf.JsonFormatString());

    }

    /// <summary>
    /// Id and name pair used only by LoadCountingType between reading the settings and building the
    /// JSON.
    /// </summary>
    private class CountType
    {
        public int countTypeId;
        public string countTypeName;
    }
}
