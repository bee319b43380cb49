// Map tab of the report: draws the plan of planLevel with its sensors and signs, zooms with the
// wheel, pans by dragging and shows the device under the mouse in #displayInfo. The page sets the
// globals used here (sensors, vmses, planPosX, planPosY, planLevel, planScale, img, c, ctx).
var zoom = 1;
var dragging = false;
var lastX = 0;
var lastY = 0;

// Sensors and signs of the shown level; vmses entries are the ones with a Vms field.
function devices() {
    return (sensors || []).concat(vmses || []).filter(function (d) { return d.Level == planLevel; });
}

// Mouse position in canvas pixels (the canvas may be shown smaller than its drawing buffer).
function canvasPoint(e) {
    var r = c.getBoundingClientRect();
    return { x: (e.clientX - r.left) * c.width / r.width, y: (e.clientY - r.top) * c.height / r.height };
}

function draw() {
    ctx.setTransform(1, 0, 0, 1, 0, 0);
    ctx.clearRect(0, 0, c.width, c.height);
    ctx.setTransform(zoom, 0, 0, zoom, planPosX, planPosY);
    if (img && img.naturalWidth) ctx.drawImage(img, 0, 0);
    devices().forEach(function (d) {
        var w = d.SizeX / planScale, h = d.SizeY / planScale;
        ctx.save();
        ctx.translate(d.PosX / planScale + w / 2, d.PosY / planScale + h / 2);
        ctx.rotate(d.Rotation * Math.PI / 180);
        ctx.fillStyle = d.Error ? "red" : d.Warning ? "orange" : "green";
        ctx.fillRect(-w / 2, -h / 2, w, h);
        if (d.Vms !== undefined) {
            ctx.lineWidth = 3 / zoom;
            ctx.strokeStyle = "blue";
            ctx.strokeRect(-w / 2, -h / 2, w, h);
        }
        ctx.restore();
    });
}
window.redraw = draw;

// Zooms about the mouse position.
function trackWheel(e) {
    e.preventDefault();
    var p = canvasPoint(e), f = e.deltaY < 0 ? 1.1 : 1 / 1.1;
    planPosX = p.x - (p.x - planPosX) * f;
    planPosY = p.y - (p.y - planPosY) * f;
    zoom *= f;
    draw();
}

// Pans while the button is down; mouseout ends the drag like mouseup.
function move(e) {
    var p = canvasPoint(e);
    if (e.type == "mousedown") dragging = true;
    else if (e.type == "mouseup" || e.type == "mouseout") dragging = false;
    else if (dragging) {
        planPosX += p.x - lastX;
        planPosY += p.y - lastY;
        draw();
    }
    lastX = p.x;
    lastY = p.y;
}

// The topmost device under the mouse: the point is turned back by the device's rotation about
// its centre, then compared with the half sizes.
function deviceAt(e) {
    var p = canvasPoint(e), x = (p.x - planPosX) / zoom, y = (p.y - planPosY) / zoom;
    return devices().filter(function (d) {
        var w = d.SizeX / planScale, h = d.SizeY / planScale, a = -d.Rotation * Math.PI / 180;
        var dx = x - d.PosX / planScale - w / 2, dy = y - d.PosY / planScale - h / 2;
        return Math.abs(dx * Math.cos(a) - dy * Math.sin(a)) <= w / 2 &&
            Math.abs(dx * Math.sin(a) + dy * Math.cos(a)) <= h / 2;
    }).pop();
}

function canvasMouseMove(e) {
    var d = deviceAt(e), box = document.getElementById("displayInfo");
    if (!d) {
        box.style.display = "none";
        return;
    }
    var set = function (name, text) { box.querySelector("." + name).textContent = text; };
    set("isvalrotor", d.isAfapark);
    set("address", "M" + d.Master + ":C" + d.Concentrator + (d.Vms !== undefined ? ":V" + d.Vms : ":S" + d.Sensor));
    set("version", d.Version);
    set("packetLoss", d.Percentage + " %");
    set("calibration", d.Calibration === undefined ? "" : d.Calibration);
    box.style.display = "block";
}

var canvasMouseDown = canvasMouseMove;
