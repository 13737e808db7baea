<%@ Page Language="c#" %>
<html>
	<head><title>Customer Relationship Management</title></head>
	<body>
		<h1>Customer Relationship Management</h1>
		<p><%= HttpUtility.HtmlEncode(Request["message"]) %></p>
		<ul>
			<li><a href="Applet.aspx?name=Welririx.CRM.TakeACallApplet">Take a call</a>
				(for <a href="Applet.aspx?name=Welririx.CRM.TakeACallApplet&amp;arg=IAddress:2">an address</a>,
				<a href="Applet.aspx?name=Welririx.CRM.TakeACallApplet&amp;arg=2">an account</a>,
				<a href="Applet.aspx?name=Welririx.CRM.TakeACallApplet&amp;arg=IBaseAsset:2">an asset</a>,
				<a href="Applet.aspx?name=Welririx.CRM.TakeACallApplet&amp;arg=IIncident:2">an incident</a>)</li>
			<li><a href="Applet.aspx?name=Welririx.CRM.SRLookupApplet">Look up service requests</a>
				(<a href="Applet.aspx?name=Welririx.CRM.SRLookupLiteApplet">quick lookup</a>)</li>
			<li><a href="Applet.aspx?name=Welririx.CRM.DispatchApplet">Dispatch requests</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.ReassignApplet">Reassign inspectors</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.CheckToDoListApplet">Inspection to-do list</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.InspectorToDoListApplet">Inspector's to-do list</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.ResolutionApplet">Resolve inspected requests</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.ServiceRequestCalendarApplet">Service request calendar</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.ServiceRequestAssignedCalendarApplet">Assigned requests calendar</a></li>
			<li><form action="Applet.aspx" onsubmit="location='Applet.aspx?name=Welririx.CRM.CRMCostsApplet&amp;arg=IServiceRequest:' + encodeURIComponent(this.number.value); return false;">
				Costs of request <input name="number" size="6" /> <input type="submit" value="Open" /></form></li>
			<li><form action="Applet.aspx" onsubmit="location='Applet.aspx?name=Welririx.CRM.CRMCostsAddApplet&amp;arg=' + encodeURIComponent(this.number.value); return false;">
				Charge the bookings of request <input name="number" size="6" /> <input type="submit" value="Open" /></form></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.RequestTypeApplet">Request types</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.RequestTypeLookupApplet&amp;arg=">Pick a request type</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.RequestTypeDetailPagePopupApplet">Request types with a detail page</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.KnowledgeBaseApplet">Knowledge base</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.SearchKnowledgeBaseApplet">Search the knowledge base</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.IntakeInstructionsApplet&amp;arg=Ask+the+caller+for+the+address.">Intake instructions (example)</a></li>
		</ul>
	</body>
</html>
