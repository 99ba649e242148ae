<%@ Page Language="C#" AutoEventWireup="true" Inherits="notifywechat" %>
