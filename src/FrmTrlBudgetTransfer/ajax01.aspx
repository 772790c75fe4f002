<%@ Page Language="C#" AutoEventWireup="true" Inherits="UI.TrlBudgetTransfer.Web.FrmTrlBudgetTransfer.ajax01" %>
