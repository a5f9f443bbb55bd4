/*
 * Draws the map of maps.html, maps1.html, maps2.html and maps3.html: a coarse world outline in an
 * equirectangular projection (x = longitude, y = latitude) and the nodes of data.json, which
 * JsonCreater writes as "var data = {edgeList, nodeList}". Each page sets two flags before it
 * loads this file: clusters (a country's markers gathered into one marker with their count) and
 * lines (each edge's source joined to its target). Nothing is fetched from the net.
 */
(function () {
    var NS = "http://www.w3.org/2000/svg";
    // Hand-made coarse continent outlines, [longitude, latitude] pairs.
    var WORLD = [
        [-168,66, -162,70, -156,71, -140,70, -128,70, -115,68, -95,68, -90,69, -82,66, -87,64, -94,60, -93,57, -85,55, -82,53, -79,52, -78,58, -77,62, -72,61, -65,60, -60,55, -56,52, -59,48, -64,45, -70,43, -74,40, -76,35, -81,31, -80,25, -83,29, -90,30, -97,28, -97,22, -95,19, -90,21, -87,21, -88,16, -84,15, -83,10, -78,8, -80,7, -85,10, -92,14, -105,20, -110,23, -114,30, -117,33, -121,35, -124,40, -124,47, -128,51, -134,57, -140,60, -150,61, -154,58, -162,55, -158,58, -165,61, -166,64],
        [-78,8, -72,12, -62,11, -52,5, -50,0, -44,-2, -35,-6, -39,-15, -41,-22, -48,-26, -53,-34, -58,-38, -63,-41, -65,-46, -69,-51, -68,-55, -72,-53, -75,-47, -73,-37, -71,-30, -70,-18, -76,-14, -81,-6, -80,-1, -77,4],
        [-17,21, -16,12, -13,8, -8,4, -2,5, 5,6, 9,4, 9,-1, 13,-6, 12,-17, 15,-27, 18,-34, 20,-35, 26,-34, 33,-28, 35,-24, 40,-16, 40,-10, 39,-5, 43,0, 51,11, 43,12, 38,18, 34,27, 32,31, 20,32, 19,30, 10,34, 11,37, 3,37, -6,36, -10,31, -13,27],
        [-9,37, -9,43, -2,43, -1,46, -5,48, 2,51, 5,53, 8,54, 8,57, 10,59, 5,59, 5,62, 14,68, 20,70, 28,71, 40,68, 44,68, 60,69, 70,73, 80,73, 100,77, 113,74, 130,71, 140,72, 160,70, 180,69, 180,65, 178,64, 170,60, 163,59, 162,55, 156,51, 156,57, 142,59, 136,54, 140,48, 135,43, 129,41, 129,35, 126,35, 126,38, 121,40, 118,38, 122,37, 120,32, 122,30, 119,25, 110,21, 108,22, 106,19, 109,12, 105,9, 101,13, 100,8, 104,1, 101,3, 98,8, 98,16, 94,16, 92,22, 89,22, 86,20, 80,15, 80,10, 77,8, 73,16, 72,21, 67,25, 62,25, 57,26, 56,24, 60,22, 55,17, 52,16, 45,13, 43,13, 39,21, 35,28, 34,31, 36,36, 30,36, 27,37, 26,40, 29,41, 23,40, 24,38, 22,37, 20,40, 19,42, 13,45, 12,44, 16,41, 18,40, 16,38, 12,38, 10,44, 7,44, 3,43, 0,39, -2,37, -6,36],
        [-73,78, -60,82, -30,83, -20,80, -20,70, -30,68, -40,65, -44,60, -50,64, -54,68, -58,75, -68,76],
        [114,-22, 114,-34, 118,-35, 124,-34, 131,-31, 138,-35, 141,-38, 147,-38, 150,-37, 153,-30, 153,-25, 146,-19, 142,-11, 141,-17, 136,-12, 131,-11, 126,-14, 122,-18],
        [-5,50, 1,51, 2,53, -2,56, -2,58, -5,58, -6,56, -3,54, -5,52],
        [-10,52, -6,52, -6,55, -8,55],
        [-24,65, -18,66, -14,65, -19,63],
        [130,31, 131,33, 135,33, 140,35, 141,38, 142,41, 140,41, 139,38, 136,37, 133,35, 130,34],
        [140,42, 141,45, 145,43, 143,42],
        [44,-25, 47,-25, 50,-15, 49,-12, 44,-16],
        [95,5, 104,-6, 106,-6, 98,2],
        [109,1, 117,7, 119,1, 116,-4, 110,-3],
        [131,-1, 141,-3, 150,-10, 141,-9, 138,-8],
        [172,-34, 178,-38, 174,-41, 167,-46, 171,-44, 174,-40],
        [-180,-78, -150,-77, -60,-64, -30,-78, 0,-70, 60,-67, 120,-66, 165,-72, 180,-78, 180,-90, -180,-90]
    ];
    var nodes = (typeof data !== "undefined" && data.nodeList) ? data.nodeList : [];
    var edges = (typeof data !== "undefined" && data.edgeList) ? data.edgeList : [];
    var svg = document.createElementNS(NS, "svg");

    // Appends an SVG element with the given attributes and an optional tooltip or text.
    function add(name, attrs, title, text) {
        var el = document.createElementNS(NS, name);
        for (var a in attrs) {
            el.setAttribute(a, attrs[a]);
        }
        if (title) {
            var t = document.createElementNS(NS, "title");
            t.appendChild(document.createTextNode(title));
            el.appendChild(t);
        }
        if (text) {
            el.appendChild(document.createTextNode(text));
        }
        svg.appendChild(el);
        return el;
    }

    svg.setAttribute("viewBox", "0 0 360 180");
    svg.setAttribute("width", "100%");
    svg.setAttribute("height", "100%");
    svg.style.display = "block";
    add("rect", { x: 0, y: 0, width: 360, height: 180, fill: "#d6e8f7" });
    for (var w = 0; w < WORLD.length; w++) {
        var points = [];
        for (var k = 0; k < WORLD[w].length; k += 2) {
            points.push((WORLD[w][k] + 180) + "," + (90 - WORLD[w][k + 1]));
        }
        add("polygon", { points: points.join(" "), fill: "#f3f0e6", stroke: "#9a9a9a", "stroke-width": 0.3 });
    }

    // Where each node is drawn: its own location, or its country's cluster.
    var pos = [];
    var groups = {};
    var countries = [];
    for (var i = 0; i < nodes.length; i++) {
        var n = nodes[i];
        pos[i] = { x: n.locationX + 180, y: 90 - n.locationY };
        if (!groups[n.country]) {
            groups[n.country] = [];
            countries.push(n.country);
        }
        groups[n.country].push(i);
    }
    if (clusters) {
        for (var c = 0; c < countries.length; c++) {
            var members = groups[countries[c]];
            var centre = { x: 0, y: 0 };
            for (var m = 0; m < members.length; m++) {
                centre.x += pos[members[m]].x / members.length;
                centre.y += pos[members[m]].y / members.length;
            }
            for (m = 0; m < members.length; m++) {
                pos[members[m]] = centre;
            }
        }
    }
    if (lines) {
        for (var e = 0; e < edges.length; e++) {
            var s = pos[edges[e].source];
            var t = pos[edges[e].target];
            if (s && t && s !== t) {
                add("line", { x1: s.x, y1: s.y, x2: t.x, y2: t.y, stroke: "#d9534f", "stroke-width": 0.3, "stroke-opacity": 0.7 },
                    nodes[edges[e].source].domain + " -> " + nodes[edges[e].target].domain + " (" + edges[e].frequency + ", " + edges[e].traffic + ")");
            }
        }
    }
    if (clusters) {
        for (c = 0; c < countries.length; c++) {
            var group = groups[countries[c]];
            var p = pos[group[0]];
            var names = [];
            for (m = 0; m < group.length; m++) {
                names.push(nodes[group[m]].domain);
            }
            var title = countries[c] + ": " + group.length + "\n" + names.join("\n");
            add("circle", { cx: p.x, cy: p.y, r: 2 + Math.sqrt(group.length), fill: "#1f5fa8", "fill-opacity": 0.85 }, title);
            add("text", { x: p.x, y: p.y + 1.2, "text-anchor": "middle", "font-size": 3.5, "font-family": "Arial", fill: "#ffffff" }, title, "" + group.length);
        }
    } else {
        for (i = 0; i < nodes.length; i++) {
            n = nodes[i];
            add("circle", { cx: pos[i].x, cy: pos[i].y, r: 1.3, fill: "#1f5fa8", stroke: "#ffffff", "stroke-width": 0.2 },
                n.domain + "\n" + n.ip + "\n" + n.country + "\n" + n.frequency + ", " + n.traffic);
        }
    }
    document.documentElement.style.height = "100%";
    document.body.style.height = "100%";
    document.body.style.margin = "0";
    document.body.appendChild(svg);
})();
