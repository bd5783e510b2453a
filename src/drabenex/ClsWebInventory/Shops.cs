/*
 * Reads inventories, which live in the productlevel table, as id and name pairs.
 * Shops.GetInventoryViewForStock lists the inventories a staff role is linked to through
 * staffrole_viewinventory, in id order. ProductLevel fills its own two properties from the one
 * productlevel row that has the given id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace ClsWebInventory
{
    public class Shop_Data
    {
        public int ProductLevelID { get; set; }
        public string ProductLevelName { get; set; }
    }

    public class Shops
    {
        // The inventories that this staff role may view for stock.
        public static List<Shop_Data> GetInventoryViewForStock(CDBUtil dbUtil, MySqlConnection conn, int staffRole)
        {
            List<Shop_Data> shopList = new List<Shop_Data>();
            // Inner join, so a role with no linked inventory gets an empty list rather than an
            // error.
            DataTable table = dbUtil.List("SELECT p.ProductLevelID, p.ProductLevelName FROM staffrole_viewinventory s"
                + " JOIN productlevel p ON p.ProductLevelID = s.ProductLevelID WHERE s.StaffRoleID = @p0 ORDER BY p.ProductLevelID", conn, staffRole);
            foreach (DataRow row in table.Rows)
            {
                shopList.Add(new Shop_Data { ProductLevelID = Convert.ToInt32(row[0]), ProductLevelName = row[1].ToString() });
            }
            return shopList;
        }
    }

    public class ProductLevel
    {
        public int ProductLevelId { get; set; }
        public string ProductLevelName { get; set; }

        public void GetProductLevel(MySqlConnection conn, int productLevelId)
        {
            DataTable table = new CDBUtil().List("SELECT ProductLevelName FROM productlevel WHERE ProductLevelID = @p0", conn, productLevelId);
            // When the id matches no row, both properties keep whatever they held before, which is
            // 0 and null on a new object.
            if (table.Rows.Count > 0)
            {
                ProductLevelId = productLevelId;
                ProductLevelName = table.Rows[0][0].ToString();
            }
        }
    }
}
