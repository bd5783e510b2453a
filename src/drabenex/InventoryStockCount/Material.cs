/*
 * Backs the stock-count configuration: which materials each counting type counts at an inventory,
 * and which material groups show their remaining amount there. Material serves both as the row
 * object for groups, departments, counting types and materials and as the service whose methods
 * query and save. The counting type it works for comes only from the two-argument constructor and
 * feeds MaterialList and saveCountConfig. Lists and saves share the MaterialFrom join and the
 * Filter clause, so a save replaces configuration only for the materials a list with the same
 * filter shows. Both saves run through Save, one transaction per call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace InventoryStockCount
{
    // What the page's saveParam deserializes to.
    public class MaterialCountData
    {
        /// <summary>
        /// Of each item, saveCountConfig reads only MaterialId and saveMaterialGroupCountConfig
        /// only MaterialGroupId.
        /// </summary>
        public Material[] StockCountData { get; set; }
    }

    public class Material
    {
        // Materials with their department; Filter keeps those of a group (@p2) and department (@p3), 0 meaning any.
        private const string MaterialFrom = " FROM materials m JOIN materialdept d ON d.MaterialDeptID = m.MaterialDeptID";
        private const string Filter = " (@p2 = 0 OR d.MaterialGroupID = @p2) AND (@p3 = 0 OR m.MaterialDeptID = @p3)";

        private int countingType;

        public int MaterialId { get; set; }
        public string MaterialCode { get; set; }
        public string MaterialName { get; set; }
        public int MaterialGroupId { get; set; }
        public string MaterialGroupName { get; set; }
        public int MaterialDeptId { get; set; }
        public string MaterialDeptName { get; set; }
        public int MaterialConfig { get; set; }
        public int StockCountTypeId { get; set; }
        public string StockCountName { get; set; }

        public Material()
        {
        }

        public Material(int countingType, MySqlConnection conn)
        {
            this.countingType = countingType;
        }

        public List<Material> ListStockCountMaterialSetting(CDBUtil dbUtil, MySqlConnection conn, int langId)
        {
            List<Material> list = new List<Material>();
            foreach (DataRow row in dbUtil.List("SELECT StockCountTypeID, StockCountName FROM stockcounttype WHERE LangID = @p0 ORDER BY StockCountTypeID", conn, langId).Rows)
            {
                list.Add(new Material { StockCountTypeId = Convert.ToInt32(row[0]), StockCountName = row[1].ToString() });
            }
            return list;
        }

        public List<Material> listMaterialGroup(CDBUtil dbUtil, MySqlConnection conn)
        {
            List<Material> list = new List<Material>();
            foreach (DataRow row in dbUtil.List("SELECT MaterialGroupID, MaterialGroupName FROM materialgroup ORDER BY MaterialGroupID", conn).Rows)
            {
                list.Add(new Material { MaterialGroupId = Convert.ToInt32(row[0]), MaterialGroupName = row[1].ToString() });
            }
            return list;
        }

        public List<Material> listMaterialDept(CDBUtil dbUtil, MySqlConnection conn, int materialGroupId)
        {
            List<Material> list = new List<Material>();
            // A materialGroupId of 0 lists the departments of every group.
            foreach (DataRow row in dbUtil.List("SELECT MaterialDeptID, MaterialDeptName FROM materialdept WHERE @p0 = 0 OR MaterialGroupID = @p0 ORDER BY MaterialDeptID", conn, materialGroupId).Rows)
            {
                list.Add(new Material { MaterialDeptId = Convert.ToInt32(row[0]), MaterialDeptName = row[1].ToString() });
            }
            return list;
        }

        // MaterialConfig is 1 when this counting type counts the material at that inventory.
        public List<Material> MaterialList(CDBUtil dbUtil, MySqlConnection conn, int inventoryId, int materialGroupId, int materialDeptId)
        {
            List<Material> list = new List<Material>();
            // LEFT JOIN keeps every filtered material. The last column is 1 when a config row
            // exists for inventory @p0 and counting type @p1 and 0 otherwise, and it becomes
            // MaterialConfig.
            DataTable table = dbUtil.List("SELECT m.MaterialID, m.MaterialCode, m.MaterialName, g.MaterialGroupName, d.MaterialDeptName, c.MaterialID IS NOT NULL"
                + MaterialFrom + " JOIN materialgroup g ON g.MaterialGroupID = d.MaterialGroupID"
                + " LEFT JOIN stockcountconfig c ON c.MaterialID = m.MaterialID AND c.ProductLevelID = @p0 AND c.StockCountTypeID = @p1"
                + " WHERE" + Filter + " ORDER BY m.MaterialID", conn, inventoryId, countingType, materialGroupId, materialDeptId);
            foreach (DataRow row in table.Rows)
            {
                list.Add(new Material
                {
                    MaterialId = Convert.ToInt32(row[0]),
                    MaterialCode = row[1].ToString(),
                    MaterialName = row[2].ToString(),
                    MaterialGroupName = row[3].ToString(),
                    MaterialDeptName = row[4].ToString(),
                    MaterialConfig = Convert.ToInt32(row[5])
                });
            }
            return list;
        }

        // Within the filter, this counting type counts exactly the given materials at that inventory.
        public bool saveCountConfig(CDBUtil dbUtil, MySqlConnection conn, int shop, int inventory, List<Material> materials, int materialGroupId, int materialDeptId)
        {
            return Save(conn, trans =>
            {
                // The multi-table DELETE removes only the config rows for this inventory and
                // counting type whose material passes Filter, so rows of materials outside the
                // filter stay. Example: if group 1 holds materials 1, 2 and 4, saving [1, 4] for
                // group 1 turns 2 off. A later save of [2] for department 2, holding 2 and 4,
                // turns 4 off but leaves 1 on.
                dbUtil.sqlExecute("DELETE c" + MaterialFrom + " JOIN stockcountconfig c ON c.MaterialID = m.MaterialID"
                    + " WHERE c.ProductLevelID = @p0 AND c.StockCountTypeID = @p1 AND" + Filter, conn, trans, inventory, countingType, materialGroupId, materialDeptId);
                // An empty list just clears the filtered rows.
                foreach (Material material in materials)
                {
                    dbUtil.sqlExecute("INSERT INTO stockcountconfig (ProductLevelID, StockCountTypeID, MaterialID) VALUES (@p0, @p1, @p2)", conn, trans, inventory, countingType, material.MaterialId);
                }
            });
        }

        // True when the group's materials are flagged to show their remaining amount at that inventory.
        public bool FindMaterialThatShowOrHideAmount(CDBUtil dbUtil, MySqlConnection conn, int inventoryId, int materialGroupId)
        {
            DataTable table = dbUtil.List("SELECT COUNT(*)" + MaterialFrom + " JOIN materialshowamount s ON s.MaterialID = m.MaterialID"
                + " WHERE s.ProductLevelID = @p0 AND d.MaterialGroupID = @p1", conn, inventoryId, materialGroupId);
            // COUNT always returns one row. The result is true as soon as one material of the
            // group has a row, even if the others don't.
            return Convert.ToInt32(table.Rows[0][0]) > 0;
        }

        // At that inventory the materials of the given groups show their remaining amount, all others don't.
        public bool saveMaterialGroupCountConfig(CDBUtil dbUtil, MySqlConnection conn, int shop, int inventory, List<Material> groups)
        {
            return Save(conn, trans =>
            {
                // Clears every group of this inventory first, so a group left out of groups stops
                // showing; other inventories are untouched.
                dbUtil.sqlExecute("DELETE FROM materialshowamount WHERE ProductLevelID = @p0", conn, trans, inventory);
                foreach (Material group in groups)
                {
                    // Adds one row for each material the group holds at this moment, so a material
                    // added to the group later is not flagged, and a group with no materials adds
                    // nothing.
                    dbUtil.sqlExecute("INSERT INTO materialshowamount (ProductLevelID, MaterialID) SELECT @p0, m.MaterialID" + MaterialFrom
                        + " WHERE d.MaterialGroupID = @p1", conn, trans, inventory, group.MaterialGroupId);
                }
            });
        }

        private bool Save(MySqlConnection conn, Action<MySqlTransaction> statements)
        {
            // Begins on the caller's connection; every statement must pass trans, as the
            // sqlExecute calls above do.
            MySqlTransaction trans = conn.BeginTransaction();
            try
            {
                statements(trans);
                trans.Commit();
                return true;
            }
            catch (MySqlException)
            {
                // Rollback also undoes the delete, so a failed insert leaves the earlier
                // configuration as it was. Exceptions other than MySqlException are not caught
                // here.
                trans.Rollback();
                return false;
            }
        }
    }
}
