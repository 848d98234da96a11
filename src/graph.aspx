<%@ Page Language="C#" Inherits="SignalR.Intro.graph" %>
<form id="form1" runat="server"></form>
