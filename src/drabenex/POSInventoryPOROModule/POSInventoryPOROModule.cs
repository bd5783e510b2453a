/*
 * Answers module calls on a connection given to the constructor. Material_ListMaterialGroup
 * appends every material group, with its code and name and in id order, to the caller's list.
 * Failures do not throw: the method returns false and puts the exception message into resultText.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace POSInventoryPOROModule
{
    // The document that a module call is for.
    public class Document_Data
    {
    }

    public class ListMaterialGroup_Data
    {
        public int MaterialGroupID { get; set; }
        public string MaterialGroupCode { get; set; }
        public string MaterialGroupName { get; set; }
    }

    public class POSInventoryPOROModule
    {
        private CDBUtil dbUtil;
        private MySqlConnection conn;

        public POSInventoryPOROModule(CDBUtil dbUtil, MySqlConnection conn, int staffId, int shopId, int langId)
        {
            this.dbUtil = dbUtil;
            this.conn = conn;
        }

        public bool Material_ListMaterialGroup(Document_Data docData, ref List<ListMaterialGroup_Data> materialGroupList, ref string resultText)
        {
            try
            {
                DataTable table = dbUtil.List("SELECT MaterialGroupID, MaterialGroupCode, MaterialGroupName FROM materialgroup ORDER BY MaterialGroupID", conn);
                foreach (DataRow row in table.Rows)
                {
                    // Appends without clearing, so rows already in the list stay, and a failure
                    // partway leaves the rows added so far. A null list throws here and is
                    // reported through resultText.
                    materialGroupList.Add(new ListMaterialGroup_Data { MaterialGroupID = Convert.ToInt32(row[0]), MaterialGroupCode = row[1].ToString(), MaterialGroupName = row[2].ToString() });
                }
                return true;
            }
            catch (Exception ex)
            {
                resultText = ex.Message;
                return false;
            }
        }
    }
}
