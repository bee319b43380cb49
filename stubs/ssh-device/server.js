// Stand-in for the parking devices' SSH/SFTP server (and for the site master's SFTP),
// for tests and manual runs. Serves one user by password; DIR plays the device's file system.
// node server.js --listen HOST:PORT --root DIR --user USER --password PASS [--hostname NAME]
'use strict';
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');
const { spawnSync } = require('child_process');
const { Server, utils: { sftp: { OPEN_MODE, STATUS_CODE } } } = require('ssh2');

const opt = { listen: [], hostname: 'device' };
for (let a = process.argv.slice(2), i = 0; i < a.length; i += 2) {
  const k = a[i].replace(/^--/, '');
  if (k === 'listen') opt.listen.push(a[i + 1]); else opt[k] = a[i + 1];
}
const ROOT = path.resolve(opt.root), USER = opt.user, PASS = opt.password, HOME = '/home/' + USER;
const norm = (p) => path.posix.resolve(HOME, p || '.'); // absolute, normalized, '..' stops at '/'
const real = (p) => path.join(ROOT, norm(p));
for (const d of [HOME, '/tmp', '/var/tmp', '/etc/supervisor/conf.d', '/usr/local/pinOS/Update', '/usr/local/pinOS/Boot',
  '/usr/local/pinOS/Docker/mount/remote', '/usr/local/pinRemote/license']) fs.mkdirSync(real(d), { recursive: true });

// Mini command interpreter; o/e write stdout/stderr text; returns the exit code.
function run(line, o, e) {
  const [cmd, ...args] = (line.match(/'[^']*'|"[^"]*"|\S+/g) || []).map((s) => s.replace(/^(['"])(.*)\1$/, '$2'));
  const files = args.filter((s) => !s.startsWith('-')), flags = args.filter((s) => s.startsWith('-')).join('');
  const missing = (p) => !fs.existsSync(real(p));
  const into = (src, dst) => fs.existsSync(real(dst)) && fs.statSync(real(dst)).isDirectory()
    ? real(path.posix.join(norm(dst), path.posix.basename(norm(src)))) : real(dst);
  const nofile = (msg) => { e(msg + ': No such file or directory\n'); return 1; };
  switch (cmd) {
    case undefined: case 'true': return 0;
    case 'echo': o(args.join(' ') + '\n'); return 0;
    case 'ls': {
      const p = files[0] || '.';
      if (missing(p)) return nofile(`ls: cannot access '${p}'`) + 1;
      if (fs.statSync(real(p)).isDirectory()) { for (const n of fs.readdirSync(real(p)).sort()) o(n + '\n'); } else o(p + '\n');
      return 0;
    }
    case 'rm':
      for (const p of files) {
        if (missing(p)) { if (!flags.includes('f')) return nofile(`rm: cannot remove '${p}'`); continue; }
        if (fs.statSync(real(p)).isDirectory() && !/[rR]/.test(flags)) { e(`rm: cannot remove '${p}': Is a directory\n`); return 1; }
        fs.rmSync(real(p), { recursive: true, force: true });
      }
      return 0;
    case 'cp': case 'mv':
      if (missing(files[0])) return nofile(`${cmd}: cannot stat '${files[0]}'`);
      (cmd === 'cp' ? fs.copyFileSync : fs.renameSync)(real(files[0]), into(files[0], files[1]));
      return 0;
    case 'chmod': {
      const [m, p] = args;
      if (missing(p)) return nofile(`chmod: cannot access '${p}'`);
      fs.chmodSync(real(p), m === '+x' ? fs.statSync(real(p)).mode | 0o111 : parseInt(m, 8));
      return 0;
    }
    case 'mkdir': for (const p of files) fs.mkdirSync(real(p), { recursive: true }); return 0;
    case 'cat':
      for (const p of files) { if (missing(p)) return nofile(`cat: ${p}`); o(fs.readFileSync(real(p), 'utf8')); }
      return 0;
    case 'unzip': {
      const d = args.indexOf('-d'), zip = args.find((s, i) => !s.startsWith('-') && i !== d + 1);
      const r = spawnSync('unzip', ['-o', real(zip), '-d', real(d >= 0 ? args[d + 1] : '.')], { encoding: 'latin1' });
      o(r.stdout.split(ROOT).join('')); e(r.stderr.split(ROOT).join(''));
      return r.status;
    }
    case 'service':
      if (args[1] === 'status') o(` * ${args[0]} is running\n`);
      return 0;
    case 'apt': case 'apt-get':
      o('Reading package lists... Done\n');
      if (files[0] === 'install') for (const p of files.slice(1)) o(`${p} is already the newest version (6.0-28).\n`);
      return 0;
    case 'docker':
      if (args[0] === 'inspect') { o('[]\n'); e(`Error: No such object: ${files[1]}\n`); return 1; }
      return 0;
    default: e(`-bash: ${cmd}: command not found\n`); return 127;
  }
}
function runSafe(line, o, e) {
  try { return run(line, o, e); } catch (err) { e(err.message.split(ROOT).join('') + '\n'); return 1; }
}

function shell(stream) {
  let buf = '', sudo = null, cr = false;
  const out = (s) => stream.write(s.replace(/\r?\n/g, '\r\n'));
  const prompt = () => stream.write(`${USER}@${opt.hostname}:~$ `);
  const bye = () => { stream.exit(0); stream.end(); };
  const line = (l) => {
    if (sudo !== null) {
      const c = sudo; sudo = null;
      if (l === PASS) runSafe(c, out, out); else out('sudo: 1 incorrect password attempt\n');
    } else if ((l = l.trim()) === 'exit') {
      return bye();
    } else if (l.startsWith('sudo ')) {
      sudo = l.slice(5); return stream.write(`[sudo] password for ${USER}: `);
    } else runSafe(l, out, out);
    prompt();
  };
  prompt();
  stream.on('end', bye);
  stream.on('data', (d) => {
    for (const ch of d.toString('utf8')) {
      if (ch === '\n' && cr) { cr = false; continue; }
      cr = ch === '\r';
      if (ch === '\r' || ch === '\n') { stream.write('\r\n'); const l = buf; buf = ''; line(l); }
      else if (ch === '\x7f' || ch === '\b') { if (buf && sudo === null) stream.write('\b \b'); buf = buf.slice(0, -1); }
      else { buf += ch; if (sudo === null) stream.write(ch); }
    }
  });
}

function sftpServer(sftp) {
  const handles = new Map(); let next = 0;
  sftp.on('end', () => sftp.end());
  const handle = (v) => { const h = Buffer.alloc(4); h.writeUInt32BE(++next); handles.set(next, v); return h; };
  const get = (h) => handles.get(h.length === 4 ? h.readUInt32BE(0) : 0);
  const attrs = (s) => ({ mode: s.mode, uid: 0, gid: 0, size: s.size, atime: Math.floor(s.atimeMs / 1000), mtime: Math.floor(s.mtimeMs / 1000) });
  const ok = (id) => sftp.status(id, STATUS_CODE.OK);
  const on = (ev, fn) => sftp.on(ev, (id, ...a) => {
    try { fn(id, ...a); } catch (err) {
      sftp.status(id, ...(err.code === 'ENOENT' ? [STATUS_CODE.NO_SUCH_FILE, 'No such file'] : [STATUS_CODE.FAILURE, 'Failure']));
    }
  });
  on('REALPATH', (id, p) => sftp.name(id, [{ filename: norm(p), longname: norm(p), attrs: {} }]));
  on('STAT', (id, p) => sftp.attrs(id, attrs(fs.statSync(real(p)))));
  on('LSTAT', (id, p) => sftp.attrs(id, attrs(fs.lstatSync(real(p)))));
  on('FSTAT', (id, h) => sftp.attrs(id, attrs(fs.fstatSync(get(h).fd))));
  on('OPEN', (id, p, f) => {
    const C = fs.constants;
    let fl = f & OPEN_MODE.WRITE ? (f & OPEN_MODE.READ ? C.O_RDWR : C.O_WRONLY) : C.O_RDONLY;
    for (const k of ['APPEND', 'CREAT', 'TRUNC', 'EXCL']) if (f & OPEN_MODE[k]) fl |= C['O_' + k];
    sftp.handle(id, handle({ fd: fs.openSync(real(p), fl, 0o644) }));
  });
  on('READ', (id, h, off, len) => {
    const b = Buffer.alloc(len), n = fs.readSync(get(h).fd, b, 0, len, off);
    if (n) sftp.data(id, b.subarray(0, n)); else sftp.status(id, STATUS_CODE.EOF);
  });
  on('WRITE', (id, h, off, data) => { fs.writeSync(get(h).fd, data, 0, data.length, off); ok(id); });
  on('CLOSE', (id, h) => {
    const o = get(h); handles.delete(h.readUInt32BE(0));
    if (o.fd !== undefined) fs.closeSync(o.fd);
    ok(id);
  });
  on('OPENDIR', (id, p) => sftp.handle(id, handle({ dir: norm(p), names: ['.', '..', ...fs.readdirSync(real(p))] })));
  on('READDIR', (id, h) => {
    const o = get(h), batch = o.names.splice(0, 100);
    if (!batch.length) return sftp.status(id, STATUS_CODE.EOF);
    sftp.name(id, batch.map((n) => ({ filename: n, longname: n, attrs: attrs(fs.lstatSync(real(path.posix.join(o.dir, n)))) })));
  });
  on('MKDIR', (id, p) => { fs.mkdirSync(real(p)); ok(id); });
  on('RMDIR', (id, p) => { fs.rmdirSync(real(p)); ok(id); });
  on('REMOVE', (id, p) => { fs.unlinkSync(real(p)); ok(id); });
  on('RENAME', (id, a, b) => { fs.renameSync(real(a), real(b)); ok(id); });
  on('SETSTAT', (id) => ok(id));
  on('FSETSTAT', (id) => ok(id));
}

const { privateKey } = crypto.generateKeyPairSync('rsa', { modulusLength: 2048, privateKeyEncoding: { type: 'pkcs1', format: 'pem' } });
for (const l of opt.listen) {
  const i = l.lastIndexOf(':'), host = l.slice(0, i), port = +l.slice(i + 1);
  new Server({ hostKeys: [privateKey] }, (client) => {
    client.on('error', () => {});
    client.on('authentication', (ctx) => {
      if (ctx.method === 'password' && ctx.username === USER && ctx.password === PASS) ctx.accept();
      else ctx.reject(['password']);
    });
    client.on('session', (accept) => {
      const session = accept();
      session.on('pty', (acc) => acc && acc());
      session.on('env', (acc) => acc && acc());
      session.on('window-change', (acc) => acc && acc());
      session.on('shell', (acc) => shell(acc()));
      session.on('exec', (acc, rej, info) => {
        const s = acc(), code = runSafe(info.command.replace(/^sudo /, ''), (t) => s.write(t), (t) => s.stderr.write(t));
        s.exit(code); s.end();
      });
      session.on('sftp', (acc) => sftpServer(acc()));
    });
  }).listen(port, host, () => console.log(`ssh stand-in ${USER}@${host}:${port} root ${ROOT}`));
}
