<%@ Application Language="C#" Inherits="Landeria.WebExample.Global" %>
