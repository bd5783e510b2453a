/*
 * Exercises the CountStockConfigXML page over HTTP, one action per test, and compares its JSON or
 * XML replies to the rows loaded for the run. Get sends an action with its query string, and Save
 * adds a saveParam in the MaterialCountData shape. Configs and GridConfigs reduce list replies to
 * compact id:config strings. Each saving test writes to an inventory and table that no other test
 * reads, so the tests do not depend on their order.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Xml.Linq;
using Xunit;

// Real requests to the hosted page, which run.sh test starts with tests/data.sql loaded.
public class CountStockConfigTests
{
    private static readonly HttpClient client = new HttpClient();

    private static string Get(string query)
    {
        // Blocks on the request. The query is appended unescaped, so callers pass ready-made
        // key=value pairs.
        return client.GetStringAsync("http://127.0.0.1:8080/inventory/DataXML/CountStockConfigXML.aspx?action=" + query).Result;
    }

    private static string Save(string query, string items)
    {
        // items is the inside of the StockCountData array, e.g. {"MaterialId":1},{"MaterialId":4}.
        return Get(query + "&saveParam=" + Uri.EscapeDataString("{\"StockCountData\":[" + items + "]}"));
    }

    // "materialId:config" of each listMaterial row.
    private static string Configs(string query)
    {
        // The second cell holds the MaterialId and the last cell the 1 or 0 of MaterialConfig,
        // giving e.g. "2:1 4:0".
        return string.Join(" ", XDocument.Parse(Get("listMaterial&" + query)).Root.Elements("row")
            .Select(row => row.Elements("cell").ElementAt(1).Value + ":" + row.Elements("cell").Last().Value));
    }

    private static JsonElement GridRows(string inv)
    {
        return JsonDocument.Parse(Get("genConfigGrid&inv=" + inv)).RootElement.GetProperty("materialGroupList").GetProperty("dataset");
    }

    // "materialGroupId:config" of each genConfigGrid row.
    private static string GridConfigs(string inv)
    {
        return string.Join(" ", GridRows(inv).EnumerateArray().Select(row => row.GetProperty("materialgroupid").GetString() + ":" + row.GetProperty("config").GetString()));
    }

    [Fact]
    public void LoadInvListsTheRolesInventoriesElseTheDefaultOne()
    {
        Assert.Equal("{\"invList\":[{\"2\":\"Kitchen\"},{\"3\":\"Bar\"}]}", Get("loadInv&staffRole=1"));
        // A role with no linked inventory gets the single Main store entry rather than an empty
        // list.
        Assert.Equal("{\"invList\":[{\"1\":\"Main store\"}]}", Get("loadInv&staffRole=9"));
    }

    [Fact]
    public void LoadCountingTypeNamesTheTypesInTheLanguage()
    {
        Assert.Equal("{\"countingTypeList\":[{\"1\":\"Daily\"},{\"2\":\"Weekly\"},{\"3\":\"Monthly\"}]}", Get("loadCountingType&langId=2"));
    }

    [Fact]
    public void LoadMaterialGroupListsAllAndEveryGroup()
    {
        // Id 0 leads as the any entry that Filter treats as no restriction; quotes in names arrive
        // escaped.
        Assert.Equal("{\"materialGroupList\":[{\"0\":\"-- All --\"},{\"1\":\"Dry goods\"},{\"2\":\"Drinks \\\"cold\\\"\"}]}", Get("loadMaterialGroup"));
    }

    [Fact]
    public void LoadMaterialDeptListsTheGroupsDepartmentsAndEveryOneForUndefined()
    {
        Assert.Equal("{\"materialDeptList\":[{\"0\":\"-- All --\"},{\"1\":\"Rice\"},{\"2\":\"Sauces \\\"house\\\"\"}]}", Get("loadMaterialDept&matGroupId=1"));
        // undefined lists all departments: three, plus the All entry.
        Assert.Equal(4, JsonDocument.Parse(Get("loadMaterialDept&matGroupId=undefined")).RootElement.GetProperty("materialDeptList").GetArrayLength());
    }

    [Fact]
    public void ListMaterialGivesTheFilteredMaterialsWithTheCountingTypesConfig()
    {
        XElement row = XDocument.Parse(Get("listMaterial&inv=2&countingType=2&matGroupId=1&matDeptId=2")).Root.Element("row");
        // The first row is material 2, counted by type 2 at inventory 2, with <1L> and the quotes
        // intact after XML escaping.
        Assert.Equal(new[] { "1", "2", "M002", "Fish sauce <1L>", "Dry goods", "Sauces \"house\"", "1" }, row.Elements("cell").Select(cell => cell.Value));
        Assert.Equal("2:1 4:0", Configs("inv=2&countingType=2&matGroupId=1&matDeptId=2"));
        // This request, with no countingType and department 1 under group 2, gets res 0 instead of
        // rows.
        Assert.Equal("{\"res\":\"0\"}", Get("listMaterial&inv=2&matGroupId=2&matDeptId=1"));
    }

    [Fact]
    public void SaveCountsExactlyTheGivenMaterialsWithinTheFilter()
    {
        Assert.Contains("\"status\":\"1\"", Save("save&inv=1&countingType=1&matGroupId=1&matDeptId=0", "{\"MaterialId\":1},{\"MaterialId\":4}"));
        // Materials 1 and 4 are on, and 2 is off.
        Assert.Equal("1:1 2:0 3:0 4:1", Configs("inv=1&countingType=1&matGroupId=0&matDeptId=0"));
        // This save replaces only department 2, so material 1 from the first save stays on while 4
        // goes off and 2 comes on.
        Save("save&inv=1&countingType=1&matGroupId=1&matDeptId=2", "{\"MaterialId\":2}");
        Assert.Equal("1:1 2:1 3:0 4:0", Configs("inv=1&countingType=1&matGroupId=0&matDeptId=0"));
        // Counting type 2 at the same inventory keeps its own rows.
        Assert.Equal("1:1 2:0 3:0 4:0", Configs("inv=1&countingType=2&matGroupId=0&matDeptId=0"));
    }

    [Fact]
    public void SaveThatTheDatabaseRefusesKeepsTheConfig()
    {
        Save("save&inv=3&countingType=3&matGroupId=0&matDeptId=0", "{\"MaterialId\":3}");
        // Material 999 makes an insert fail, so the whole save reports 0 and rolls back, its
        // delete included.
        Assert.Contains("\"status\":\"0\"", Save("save&inv=3&countingType=3&matGroupId=0&matDeptId=0", "{\"MaterialId\":1},{\"MaterialId\":999}"));
        // Material 3 from the first save is still the only one on.
        Assert.Equal("1:0 2:0 3:1 4:0", Configs("inv=3&countingType=3&matGroupId=0&matDeptId=0"));
    }

    [Fact]
    public void GenConfigGridShowsPerGroupWhetherTheAmountIsShown()
    {
        JsonElement root = JsonDocument.Parse(Get("genConfigGrid&inv=2")).RootElement;
        Assert.Equal(6, root.GetProperty("colModel").GetArrayLength());
        // At inventory 2, group 1 is flagged and reads config 1, while group 2 is not and reads 0,
        // each with its own config text.
        Assert.Equal(new[] { "G01 Dry goods แสดงจำนวนคงเหลือ 1", "G02 Drinks \"cold\" ไม่แสดงจำนวนคงเหลือ 0" }, GridRows("2").EnumerateArray().Select(row =>
            string.Join(" ", new[] { "materialgroupcode", "materialgroupname", "configtext", "config" }.Select(name => row.GetProperty(name).GetString()))));
    }

    [Fact]
    public void SaveMaterialGroupAmountShowsExactlyTheGivenGroupsAtTheInventory()
    {
        Assert.Contains("\"status\":\"1\"", Save("saveMaterialGroupAmount&inv=1", "{\"MaterialGroupId\":2}"));
        // After the save, only group 2 shows at inventory 1, and inventory 2 keeps its own flags.
        Assert.Equal("1:0 2:1", GridConfigs("1"));
        Assert.Equal("1:1 2:0", GridConfigs("2"));
    }
}
