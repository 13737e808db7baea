<%@ Control Language="c#" AutoEventWireup="false" %>
Attachments are kept by the platform's document store, which is not part of this module.
