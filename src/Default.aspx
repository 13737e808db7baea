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
			<li><form action="Applet.aspx">Request <input name="arg" size="6" />
				<input type="hidden" name="name" value="Welririx.CRM.CRMInfoApplet" />
				<button type="submit">Detail pane</button>
				<button type="submit" name="page" value="ServiceRequestInfoviewer.aspx">Read-only page</button></form></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.DispatchApplet">Dispatch requests</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.ReassignApplet">Reassign inspectors</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.CheckToDoListApplet">Inspection to-do list</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.InspectorToDoListApplet">Inspector's to-do list</a></li>
			<li>Dashboard: <a href="Applet.aspx?name=Welririx.UI.Web.StandIns.ToDoListHost&amp;arg=Welririx.CRM.MyWelririxCheckToDoListApplet">my requests to inspect</a>,
				<a href="Applet.aspx?name=Welririx.UI.Web.StandIns.ToDoListHost&amp;arg=Welririx.CRM.MyWelririxUnresolvedRequestsApplet">my inspected, unresolved requests</a>,
				<a href="Applet.aspx?name=Welririx.UI.Web.StandIns.ToDoListHost&amp;arg=Welririx.CRM.MyWelririxResolvedRequestsApplet">my resolved requests</a>,
				<a href="Applet.aspx?name=Welririx.UI.Web.StandIns.ToDoListHost&amp;arg=Welririx.CRM.MyWelririxRespOpenRequestsApplet">open requests of my responsibilities</a>,
				<a href="Applet.aspx?name=Welririx.UI.Web.StandIns.ToDoListHost&amp;arg=Welririx.CRM.MyWelririxRespResolvedRequestsApplet">resolved requests of my responsibilities</a>,
				<a href="Applet.aspx?name=Welririx.UI.Web.StandIns.ToDoListHost&amp;arg=Welririx.CRM.MyWelririxSupervisorInspectorsRequestsApplet">my inspectors' requests</a></li>
			<li><form action="Applet.aspx" method="get">Record inspection results for the requests
				<input type="hidden" name="name" value="Welririx.CRM.InspectionApplet" />
				<input name="arg" value="[2,3]" /> (numbers in brackets) <input type="submit" value="Inspect" /></form></li>
			<li><form action="Applet.aspx" method="get">Send request
				<input type="hidden" name="name" value="Welririx.CRM.ReinspectionApplet" />
				<input name="arg" value="2" /> back for re-inspection <input type="submit" value="Re-inspect" /></form></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.ResolutionApplet">Resolve inspected requests</a></li>
			<li><a href="Applet.aspx?name=Welririx.UI.Web.StandIns.CalendarHost&amp;arg=Welririx.CRM.ServiceRequestCalendarApplet">Inspectors' calendar</a></li>
			<li><a href="Applet.aspx?name=Welririx.UI.Web.StandIns.CalendarHost&amp;arg=Welririx.CRM.ServiceRequestAssignedCalendarApplet">Assigned requests calendar</a></li>
			<li><form action="Applet.aspx" onsubmit="location='Applet.aspx?name=Welririx.CRM.CRMCostsApplet&amp;arg=IServiceRequest:' + encodeURIComponent(this.number.value); return false;">
				Costs of request <input name="number" size="6" /> <input type="submit" value="Open" /></form></li>
			<li><form action="Applet.aspx" onsubmit="location='Applet.aspx?name=Welririx.CRM.CRMCostsAddApplet&amp;arg=' + encodeURIComponent(this.number.value); return false;">
				Charge the bookings of request <input name="number" size="6" /> <input type="submit" value="Open" /></form></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.RequestTypeApplet">Request types</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.RequestTypeLookupApplet&amp;arg=">Pick a request type</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.RequestTypeDetailPagePopupApplet">Request types with a detail page</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.KnowledgeBaseApplet">Knowledge base</a></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.SearchKnowledgeBaseApplet">Search the knowledge base</a></li>
			<li><form action="Applet.aspx" method="get"><input type="hidden" name="name" value="Welririx.CRM.KnowledgeBaseSetupApplet" />Edit the knowledge-base entry of key <input name="arg" size="4" /> <input type="submit" value="Open" /></form></li>
			<li><a href="Applet.aspx?name=Welririx.CRM.KnowledgeBaseLookupApplet">Knowledge-base lookup</a>
				(<a href="Applet.aspx?name=Welririx.CRM.CRMKnowledgeBaseSearchApplet">by exact, any or no words</a>)</li>
			<li><a href="Applet.aspx?name=Welririx.CRM.IntakeInstructionsApplet&amp;arg=Ask+the+caller+for+the+address.">Intake instructions (example)</a></li>
		</ul>
	</body>
</html>
