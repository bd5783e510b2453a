<%@ Page Language="C#" Inherits="Inventory_DataXML_CountStockConfigXML" %>
