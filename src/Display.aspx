<%@ Page Language="C#" MasterPageFile="~/mstMain.Master" CodeBehind="Display.aspx.cs" Inherits="Display" Title="Discovered PSTs" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Discovered PSTs</h2>
    <table id="psts" border="1">
        <thead>
            <tr>
                <th data-sort="mailbox_name">Mailbox name</th>
                <th data-sort="mailbox_dn">Mailbox DN</th>
                <th data-sort="source">Source</th>
                <th data-sort="machine">Machine</th>
                <th data-sort="file_path">File path</th>
                <th data-sort="title">Title</th>
                <th data-sort="size_in_k">Size in K</th>
                <th data-sort="total_message_size">Total message size in K</th>
                <th data-sort="last_seen">Last seen</th>
            </tr>
        </thead>
        <tbody></tbody>
    </table>
    <p>
        <button id="prev">Previous</button>
        Page <span id="page"></span> of <span id="pages"></span>, <span id="total"></span> PSTs
        <button id="next">Next</button>
    </p>
    <script>
        var page = 1, rp = 20, pages = 1, sortname = 'machine', sortorder = 'asc';
        var sample = new URLSearchParams(location.search).get('sample');

        function load() {
            var url = 'GetPstXml.aspx?page=' + page + '&rp=' + rp + '&sortname=' + sortname + '&sortorder=' + sortorder;
            if (sample !== null) url += '&sample=' + encodeURIComponent(sample);
            var request = new XMLHttpRequest();
            request.open('GET', url);
            request.onload = function () {
                var xml = new DOMParser().parseFromString(request.responseText.trim(), 'text/xml');
                var body = document.querySelector('#psts tbody');
                body.innerHTML = '';
                var rows = xml.getElementsByTagName('row');
                for (var i = 0; i < rows.length; i++) {
                    var tr = body.insertRow();
                    var cells = rows[i].getElementsByTagName('cell');
                    for (var j = 0; j < cells.length; j++) tr.insertCell().textContent = cells[j].textContent;
                }
                var total = Number(xml.getElementsByTagName('total')[0].textContent);
                pages = Math.max(1, Math.ceil(total / rp));
                document.getElementById('page').textContent = page;
                document.getElementById('pages').textContent = pages;
                document.getElementById('total').textContent = total;
            };
            request.send();
        }

        document.getElementById('prev').onclick = function () { if (page > 1) { page--; load(); } };
        document.getElementById('next').onclick = function () { if (page < pages) { page++; load(); } };
        document.querySelectorAll('#psts th').forEach(function (th) {
            th.onclick = function () {
                sortorder = (sortname === th.dataset.sort && sortorder === 'asc') ? 'desc' : 'asc';
                sortname = th.dataset.sort;
                page = 1;
                load();
            };
        });
        load();
    </script>
</asp:Content>
