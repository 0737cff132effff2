<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Example._Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Framework example: categories and products</title>
</head>
<body>
  <form id="form1" runat="server">
    <ba:baBindingManager ID="Categories" runat="server" TypeName="Example.Catalog" SelectMethod="GetCategories"
      DefaultTransactionState="Browsing" OnFetchData="Categories_FetchData" />
    <ba:baBindingManager ID="Products" runat="server" TypeName="Example.Catalog" SelectMethod="GetProducts"
      DefaultTransactionState="Browsing" OnFetchData="Products_FetchData" OnAddConfirmed="Products_AddConfirmed"
      OnEditConfirmed="Products_EditConfirmed" OnDeleteConfirmed="Products_DeleteConfirmed" />
    <ba:baBindingRelation ID="CategoryProducts" runat="server" Relation="MasterDetail" />

    <h3>Categories</h3>
    <ba:baTreeView ID="CategoryTree" runat="server" ValueField="ID" ValueParentField="ParentID" TextField="Name"
      Behaviour="Navigation" />
    <ba:baComboBox ID="CategoryCombo" runat="server" AutoPostBack="true" TextField="Name" ValueField="ID"
      Behaviour="Navigation" />

    <h3>Products</h3>
    <ba:baGrid ID="ProductGrid" runat="server" DataSourceID="Products" ValueField="ID" Behaviour="Navigation" />
    <p>Name: <ba:baTextBox ID="ProductName" runat="server" TextField="Name" Behaviour="DataEntry" /></p>
    <ba:AddEditDelete ID="ProductButtons" runat="server" />
  </form>
</body>
</html>
